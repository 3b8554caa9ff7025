using System.Collections.Generic;
using System.Runtime.Serialization;
using Sytazo.Net.Http;

namespace Sytazo.IxvaVex.Foundation.Feedback
{
    /// <summary>
    /// 提交反馈
    /// </summary>
    [Request("/api/v1/feedback", RequestMethods.Post)]
    [DataContract]
    public class SubmitFeedbackRequest : JsonRequest
    {
        [DataMember(Name = "productId")]
        public string ProductId { get; set; } = CustomText.FeedbackProductId;

        [DataMember(Name = "version")]
        public string Version { get; set; } = string.Empty;

        [DataMember(Name = "title")]
        public string Title { get; set; } = string.Empty;

        [DataMember(Name = "content")]
        public string Content { get; set; } = string.Empty;

        [DataMember(Name = "phone")]
        public string Phone { get; set; } = string.Empty;

        [DataMember(Name = "attachments")]
        public IList<string> Attachments { get; set; } = new List<string>();
    }
}
