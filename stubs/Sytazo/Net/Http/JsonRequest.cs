// Stand-in for Sytazo.Net.Http: a request whose body is itself as JSON (Newtonsoft, honouring [DataMember]).
using System.Text;
using Newtonsoft.Json;

namespace Sytazo.Net.Http
{
    public class JsonRequest : HttpRequest
    {
        public virtual byte[] GetRequestData() => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this));
    }
}
