// Stand-in for Sytazo.Net.Http: one way to upload a file (target url and the fields it needs).
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Sytazo.Net.Http
{
    [DataContract]
    public class PolicyEntry
    {
        [DataMember(Name = "priority")]
        public int Priority { get; set; }

        [DataMember(Name = "uploadUrl")]
        public string? UploadUrl { get; set; }

        [DataMember(Name = "formFields")]
        public Dictionary<string, string>? FormFields { get; set; }

        [DataMember(Name = "headerFields")]
        public Dictionary<string, string>? HeaderFields { get; set; }
    }
}
