/*
 * Envelope shared by the update responses: a numeric code, a typed data payload and a message.
 * Business success means code 0, and any other code counts as failure.
 */
using System.Runtime.Serialization;

namespace Sytazo.NorvavanUpdate3SDK.Responses
{
    [DataContract]
    public class CommonResponse<T> : Sytazo.Net.Http.JsonResponse
    {
        [DataMember(Name = "code")]
        public int Code { get; set; }

        [DataMember(Name = "data")]
        public T Data { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        public override bool IsSuccessBusiness
        {
            get { return this.Code == 0; }
        }
    }
}
