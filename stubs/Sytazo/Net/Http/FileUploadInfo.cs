// Stand-in for Sytazo.Net.Http: the upload policies the cloud offers.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Sytazo.Net.Http
{
    [DataContract]
    public class FileUploadInfo
    {
        [DataMember(Name = "policyList")]
        public IList<PolicyEntry> PolicyList { get; set; } = new List<PolicyEntry>();
    }
}
