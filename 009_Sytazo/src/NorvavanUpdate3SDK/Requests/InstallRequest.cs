/*
 * Install request sent by POST to /v2/setup with the identity fields, install path, resource tag,
 * freeze and silent flags, and a free-form install parameter. UpdateService rejects it when
 * InstallPath or any identity field is null or empty.
 */
using Sytazo.Net.Http;
using System.Runtime.Serialization;

namespace Sytazo.NorvavanUpdate3SDK.Requests
{
    [DataContract]
    [Request("/v2/setup", RequestMethods.Post)]
    public class InstallRequest : CommonRequest
    {
        [DataMember(Name = "installPath")]
        public string InstallPath { get; set; }

        [DataMember(Name = "resourceTag")]
        public string ResourceTag { get; set; }

        [DataMember(Name = "excludeFreeze")]
        public bool ExcludeFreeze { get; set; }

        [DataMember(Name = "installParam")]
        public string InstallParam { get; set; }

        [DataMember(Name = "silentInstall")]
        public bool SilentInstall { get; set; } = true;

        /// <summary>
        /// NorvavanUpdate3 overwrites this with the caller's UpdateType.
        /// </summary>
        [DataMember(Name = "updateType")]
        public int UpdateType { get; set; } = 1;
    }
}
