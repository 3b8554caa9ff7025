/*
 * Proxy install request sent by POST to /v2/setup/proxy. The caller fills every field, identity
 * included, because neither NorvavanUpdate3 nor UpdateService sets or checks any of them. Three
 * properties travel under other names: AfterInstalledVersionCode as dstVersionCode, InstallType as
 * type, and InstallParameter as installParam. SilentInstall defaults to true, so a request that
 * leaves it unset asks for a silent install.
 */
using Sytazo.Net.Http;
using System.Runtime.Serialization;

namespace Sytazo.NorvavanUpdate3SDK.Requests
{
    [DataContract]
    [Request("/v2/setup/proxy", RequestMethods.Post)]
    public class ProxyInstallRequest : CommonRequest
    {
        /// <summary>安装包路径</summary>
        [DataMember(Name = "packagePath")]
        public string PackagePath { get; set; }

        /// <summary>下载地址</summary>
        [DataMember(Name = "downloadUrl")]
        public string DownloadUrl { get; set; }

        /// <summary>MD5 值</summary>
        [DataMember(Name = "fileMd5")]
        public string FileMd5 { get; set; }

        /// <summary>安装后的文件夹名</summary>
        [DataMember(Name = "dstVersionCode")]
        public string AfterInstalledVersionCode { get; set; }

        /// <summary>是否考虑冰点还原:默认为不排除冰点还原（false 表示考虑冰点保护）</summary>
        [DataMember(Name = "excludeFreeze")]
        public bool ExcludeFreeze { get; set; }

        /// <summary>1 表示安装，3 表示更新（更新：在原文件夹下更新版本； 安装：在新文件夹下安装）</summary>
        [DataMember(Name = "type")]
        public int InstallType { get; set; }

        /// <summary>目标安装路径，比如：“D:”</summary>
        [DataMember(Name = "installPath")]
        public string InstallPath { get; set; }

        /// <summary>静默安装：默认开启 （true:开启默认静默安装）</summary>
        [DataMember(Name = "silentInstall")]
        public bool SilentInstall { get; set; } = true;

        /// <summary>安装参数, 可在该参数中控制安装参数</summary>
        [DataMember(Name = "installParam")]
        public string InstallParameter { get; set; }
    }
}
