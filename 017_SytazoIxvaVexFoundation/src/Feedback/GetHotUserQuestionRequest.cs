using System.Runtime.Serialization;
using Sytazo.Net.Http;

namespace Sytazo.IxvaVex.Foundation.Feedback
{
    /// <summary>
    /// 获取热门问题
    /// </summary>
    [Request("/api/v1/feedback/hot-questions", RequestMethods.Get)]
    [DataContract]
    public class GetHotUserQuestionRequest : HttpRequest
    {
        [DataMember(Name = "productId")]
        public string ProductId { get; set; } = CustomText.FeedbackProductId;
    }
}
