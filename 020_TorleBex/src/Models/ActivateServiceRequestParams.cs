namespace TorleBex.Models
{
    public class ActivateServiceRequestParams
    {
        public string AppId { get; init; } = "";

        public string ServiceId { get; init; } = "";
    }
}
