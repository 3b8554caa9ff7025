/*
 * Fills this response from the data section of the envelope without reflection-based copying. A
 * private helper whose Data property already holds this instance is populated instead, so Json.NET
 * can write the data members into this object. The helper's error_code and message, read through
 * the inherited DataMember names, are then copied back. Parse failures are logged with the URL and
 * up to 2000 characters of the body and rethrown as InvalidCastException.
 */
using Sytazo.IO;
using Sytazo.DotNet.DataCollection.Utils;
using Sytazo.IxvaVex.Foundation.Web.PcModuleCheck;
using Sytazo.Windows.Localization;
using Newtonsoft.Json;
using System;

namespace Sytazo.IxvaVex.Foundation
{
    /// <summary>
    /// 基于上级对象赋值，而不是反射，大幅提升响应速度
    /// </summary>
    public class CloudResponseDataPackageByPopulateBase : CloudResponseByPopulateBase
    {
        protected CloudResponseDataPackageByPopulateBase()
        {
        }

        protected override void ParseHtml(string html)
        {
            var information = new ParseDataTempHelperModel
            {
                Data = this,
            };

            try
            {
                JsonConvert.PopulateObject(html, information);
            }
            catch (Exception ex)
            {
                Log.Error($"ParseHtmlError\r\n{Url}\r\n" + html.SubstringSafe(0, 2000), ex);
                throw new InvalidCastException(Lang.Get("Lang.ResponseException.CheckNetWorkAuthentication"), ex);
            }

            Message = information.Message;
            Code = information.Code;
        }

        private class ParseDataTempHelperModel : CloudResponseBase
        {
            [JsonProperty("data")]
            public object? Data { get; set; }
        }
    }
}
