/*
 * Payload of a progress reply: destination install path, local file path, a numeric progress
 * value, and the current action's state and type read as ActionState and ActionType values.
 */
using Sytazo.NorvavanUpdate3SDK.Context;
using System.Runtime.Serialization;

namespace Sytazo.NorvavanUpdate3SDK.Responses
{
    [DataContract]
    public class ProgressDataResponse : Sytazo.Net.Http.JsonResponse
    {
        [DataMember(Name = "dstInstallPath")]
        public string DstInstallPath { get; set; }

        [DataMember(Name = "localFilePath")]
        public string LocalFilePath { get; set; }

        [DataMember(Name = "progress")]
        public double Progress { get; set; }

        [DataMember(Name = "state")]
        public ActionState State { get; set; }

        [DataMember(Name = "type")]
        public ActionType Type { get; set; }
    }
}
