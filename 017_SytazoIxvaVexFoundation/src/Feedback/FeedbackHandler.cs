using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.IO;
using Sytazo.IxvaVex.Foundation.Web.FileUpload;

namespace Sytazo.IxvaVex.Foundation.Feedback
{
    /// <summary>
    /// Uploads the attachments, then submits the feedback with their download addresses. The
    /// result is handed back on the caller's synchronization context (the UI thread for the window).
    /// </summary>
    public class FeedbackHandler
    {
        public void FeedBack(string title, string content, string phone, IList<string> attachments, Action<bool> sentAction)
        {
            var context = SynchronizationContext.Current;
            _ = Task.Run(async () =>
            {
                var succeed = await SubmitAsync(title, content, phone, attachments).ConfigureAwait(false);
                if (context != null)
                {
                    context.Post(_ => sentAction(succeed), null);
                }
                else
                {
                    sentAction(succeed);
                }
            });
        }

        internal async Task<bool> SubmitAsync(string title, string content, string phone, IList<string> attachments)
        {
            try
            {
                var request = new SubmitFeedbackRequest
                {
                    Version = SIA.AppInfo.Version,
                    Title = title,
                    Content = content,
                    Phone = phone,
                };

                var uploadProvider = new AttachmentFileUploadProvider(false);
                foreach (var attachment in attachments)
                {
                    var uploadResponse = await uploadProvider.UploadFile(attachment).ConfigureAwait(false);
                    if (!uploadResponse.Success)
                    {
                        Log.Warn($"[Feedback] 附件上传失败：{attachment} {uploadResponse.Message}");
                        return false;
                    }

                    request.Attachments.Add(uploadResponse.Data);
                }

                var response = await SiaWebServiceFactory.ServiceWithoutToken.PostAsync<SubmitFeedbackResponse>(request).ConfigureAwait(false);
                return response.Success;
            }
            catch (Exception ex)
            {
                Log.Error("[Feedback] 提交反馈失败", ex);
                return false;
            }
        }
    }
}
