namespace Sytazo.IxvaVex.Api.StartupTaskFramework
{
    /// <summary>
    /// Names of the critical nodes and of the tasks other tasks order themselves by.
    /// </summary>
    public static class StartupTaskNames
    {
        public const string Foundation = "Foundation";
        public const string CoreUI = "CoreUI";
        public const string UI = "UI";
        public const string ContainerStartup = "ContainerStartup";
        public const string CommonAssistantStartup = "CommonAssistantStartup";
    }
}
