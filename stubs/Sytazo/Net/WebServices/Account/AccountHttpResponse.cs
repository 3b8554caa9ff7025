// Stand-in for Sytazo.Net.WebServices.Account: the envelope of the account service, {code, message}.
using System.Runtime.Serialization;
using Sytazo.Net.Http;

namespace Sytazo.Net.WebServices.Account
{
    [DataContract]
    public class AccountHttpResponse : JsonResponse
    {
        [DataMember(Name = "code")]
        public int Code { get; set; }

        [DataMember(Name = "message")]
        public string? Message { get; set; }
    }
}
