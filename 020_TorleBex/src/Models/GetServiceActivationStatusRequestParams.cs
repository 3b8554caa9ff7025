namespace TorleBex.Models
{
    public class GetServiceActivationStatusRequestParams
    {
        public string AppId { get; init; } = "";

        public string ServiceId { get; init; } = "";
    }
}
