/*
 * Parses JSON from the cloud into an error_code and message pair and turns the result into a
 * Response or Response<T> for callers. When the HTTP status failed, FetchErrorCode and
 * FetchErrorMessage build the code and localized text. Otherwise ParseMsg builds the text from the
 * attached error or the business code. A parse failure is logged with the URL and up to 2000
 * characters of the body, then rethrown as InvalidCastException. The Obsolete note points new
 * response types to CloudResponseByPopulateBase.
 */
using Sytazo.IO;
using Sytazo.Net.Http;
using Sytazo.Net.WebServices.Exceptions;
using Sytazo.Net.WebServices.Monitors;
using Sytazo.DotNet.DataCollection.Utils;
using Sytazo.Windows.Localization;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;

namespace Sytazo.IxvaVex.Foundation
{
    [DataContract]
    [Obsolete("建议使用 CloudResponseByPopulateBase，减少反射赋值。")]
    public class CloudResponseBase : JsonResponse, IApiMonitorResponse
    {
        public CloudResponseBase()
        {
        }

        public CloudResponseBase(HttpStatusCode statusCode, Exception? error)
            : base(statusCode, error)
        {
        }

        [DataMember(Name = "error_code")]
        public virtual int Code { get; set; }

        public virtual CloudResponseCode ResponseCode => (CloudResponseCode)Code;
        
        /// <summary>
        /// Business success needs both the Success code and no attached error, so a parsed body
        /// with code Success still fails if an exception was recorded.
        /// </summary>
        public override bool IsSuccessBusiness =>
            ResponseCode == CloudResponseCode.Success && Error == null;

        [DataMember(Name = "message")]
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// Wraps the base parse so any failure surfaces as InvalidCastException with a localized
        /// network-check message, keeping the original as the inner exception.
        /// </summary>
        protected override void ParseHtml(string html)
        {
            try
            {
                base.ParseHtml(html);
            }
            catch (Exception ex)
            {
                Log.Error($"ParseHtmlError\r\n{Url}\r\n" + html.SubstringSafe(0, 2000), ex);
                throw new InvalidCastException(Lang.Get("Lang.ResponseException.CheckNetWorkAuthentication"), ex);
            }
        }

        /// <summary>
        /// Copies status, error, code and message so upload results can flow through the same
        /// Response conversion as other cloud responses.
        /// </summary>
        public static implicit operator CloudResponseBase(CStoreUploadFileResponse cStoreUploadFileResponse)
        {
            return new CloudResponseBase(cStoreUploadFileResponse.StatusCode, cStoreUploadFileResponse.Error)
            {
                Code = cStoreUploadFileResponse.Code,
                Message = cStoreUploadFileResponse.Message,
            };
        }

        /// <summary>
        /// On a failed HTTP status the server message is ignored and IsNetworkOK is false; on
        /// success the network flag mirrors IsSuccessStatusCode.
        /// </summary>
        public static implicit operator Response(CloudResponseBase response)
        {
            if (!response.IsSuccessStatusCode)
            {
                var code = FetchErrorCode(response);
                string msg = FetchErrorMessage(code);
                return new Response(response.Success, code, msg, false);
            }

            // This conversion overwrites the response's own Message with the parsed text, unlike
            // ToResponse, which leaves Message unchanged.
            response.Message = ParseMsg(response);

            return new Response(response.Success, response.Code, response.Message, response.IsSuccessStatusCode);
        }

        private static string FetchErrorMessage(int errorCode)
        {
            return Lang.Get("Lang.ResponseException.FailStatusCode", errorCode);
        }

        /// <summary>
        /// Starts from the numeric HTTP status, for example 404 stays 404; only a status equal to
        /// WebExceptionStatus.Success (0) is replaced by a code derived from the error type.
        /// </summary>
        private static int FetchErrorCode(CloudResponseBase response)
        {
            var code = (int)response.StatusCode;

            // Branch order matters because the first matching exception type wins; a null Error
            // falls to OtherException and is logged as a placeholder exception.
            if ((int)response.StatusCode == (int)WebExceptionStatus.Success)
            {
                if (response.Error is WebException wExp)
                {
                    code = (int)wExp.Status;
                    Log.Error($"CloudResponseBase WebException({code})", wExp);
                }
                else if (response.Error is IOException ioExp)
                {
                    code = (int)ClientErrorCode.IOException;
                    Log.Error($"CloudResponseBase IOException({code})", ioExp);
                }
                else if (response.Error is UploadException uploadExp)
                {
                    code = (int)ClientErrorCode.UploadException;
                    Log.Error($"CloudResponseBase UploadException({code})", uploadExp);
                }
                else
                {
                    code = (int)ClientErrorCode.OtherException;
                    Log.Error($"CloudResponseBase OtherException({code})", response.Error ?? new Exception("Empty Exception"));
                }
            }

            return code;
        }

        /// <summary>
        /// Same code and message rules as the implicit Response conversion, but attaches data and
        /// does not modify this instance.
        /// </summary>
        public Response<T> ToResponse<T>(T data)
        {
            if (!IsSuccessStatusCode)
            {
                var code = FetchErrorCode(this);
                string msg = FetchErrorMessage(code);
                return new Response<T>(Success, code, msg, data, false);
            }

            string message = ParseMsg(this);

            return new Response<T>(Success, Code, message, data, IsSuccessStatusCode);
        }

        /// <summary>
        /// 解析报文的错误信息
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private static string ParseMsg(CloudResponseBase response)
        {
            // When an exception is attached its text takes priority over the business code; an
            // IOException reports the client error code instead of its own message.
            if (response.Error is not null)
            {
                if (response.Error is ParseException error)
                {
                    return Lang.Get("Lang.ResponseException.DefaultMessage", error.Message);
                }
                else if (response.Error is IOException)
                {
                    return Lang.Get("Lang.ResponseException.DefaultMessage", ClientErrorCode.IOException);
                }
                else
                {
                    return Lang.Get("Lang.ResponseException.DefaultMessage", response.Error.Message);
                }
            }
            else
            {
                // Without an error, the default localized text is filled with the business code,
                // unless the code is ServerBusy and the server sent a message other than blank or
                // "ok".
                var msg = string.Format(Lang.Get("Lang.ResponseException.DefaultMessage"), response.ResponseCode);
                if (response.ResponseCode == CloudResponseCode.ServerBusy
                    && !string.IsNullOrWhiteSpace(response.Message)
                    && !string.Equals(response.Message.Trim(), "ok", StringComparison.OrdinalIgnoreCase))
                {// 该错误码情况下 且 返回信息不为空 且 不是 ok
                    // 将错误信息暴露出去
                    msg = response.Message;
                }

                return msg;
            }
        }
    }
}
