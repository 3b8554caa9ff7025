/*
 * Fills the existing response object straight from the JSON body with Json.NET PopulateObject,
 * skipping the base class parse. Failures are logged with the URL and the first 2000 characters,
 * then rethrown as InvalidCastException whose text is a literal string, not a Lang key.
 */
using Sytazo.IO;
using Sytazo.DotNet.DataCollection.Utils;
using Sytazo.Windows.Localization;
using Newtonsoft.Json;
using System;

namespace Sytazo.IxvaVex.Foundation
{
    /// <summary>
    /// 基于上级对象赋值，而不是反射，大幅提升响应速度
    /// </summary>
    public class CloudResponseByPopulateBase : CloudResponseBase
    {
        protected override void ParseHtml(string html)
        {
            try
            {
                JsonConvert.PopulateObject(html, this);
            }
            catch (Exception ex)
            {
                Log.Error($"ParseHtmlError\r\n{Url}\r\n" + html.SubstringSafe(0, 2000), ex);
                throw new InvalidCastException("请检查网络连接或网络认证", ex);
            }
        }
    }
}
