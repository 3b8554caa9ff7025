/*
 * GET request for the PC module check. The constructor packs any number of module names into the
 * single modules parameter with GetModularRequestArgs.
 */
using Sytazo.Net.Http;
using Sytazo.Net.WebServices;
using Sytazo.IxvaVex.Api;
using System.Runtime.Serialization;

namespace Sytazo.IxvaVex.Foundation.Web.PcModuleCheck
{
    [Request("/api/v1/pcmodule/check", RequestMethods.Get)]
    [DataContract]
    public class CheckPcModuleRequest : ModularRequest
    {
        [DataMember(Name = "modules")]
        public string Modules { get; private set; }

        public CheckPcModuleRequest(params string[] modules)
        {
            Modules = GetModularRequestArgs(modules);
        }
    }
}
