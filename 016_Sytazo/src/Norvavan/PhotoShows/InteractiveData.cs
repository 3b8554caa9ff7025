namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 照片演示内共享的数据
    /// </summary>
    internal static class InteractiveData
    {
        public static ExternalInjectAgency InjectAgency { get; private set; }

        public static IPhotoShowsWindow PhotoShowsWindow { get; set; }

        public static void SetExternalInjectAgency(ExternalInjectAgency injectAgency) => InjectAgency = injectAgency;
    }
}
