/*
 * Parses an envelope with error_code, message and data, then reads the data section as a second
 * object of the same runtime type. The base parse runs first, so its failure handling applies
 * before the envelope is read. When data is present, the parsed instance goes to SelfAssignment. A
 * null result throws with the data text included. When data is absent, only Code and Message are
 * updated.
 */
using Sytazo.IO;
using Sytazo.IxvaVex.Utils;
using Sytazo.Windows.Localization;
using Newtonsoft.Json;
using System;
using System.Net;

namespace Sytazo.IxvaVex.Foundation
{
    public class CloudResponseDataPackageBase : CloudResponseBase
    {
        protected CloudResponseDataPackageBase()
        {
        }

        protected CloudResponseDataPackageBase(HttpStatusCode statusCode, Exception? error)
            : base(statusCode, error)
        {
        }

        protected override void ParseHtml(string html)
        {
            base.ParseHtml(html);

            var responseModel = JsonConvert.DeserializeAnonymousType(html, new { error_code = 0, message = "", data = (object?)null });
            Message = responseModel.message;
            Code = responseModel.error_code;

            if (responseModel.data != null)
            {
                string dataString = responseModel.data.ToString()!;
                object data = JsonConvert.DeserializeObject(dataString, GetType())
                              ?? throw new InvalidOperationException("body is null when parsing html! body string is " + dataString);
                SelfAssignment(data);
            }
        }
    }
}
