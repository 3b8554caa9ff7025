using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Sytazo.IxvaVex.Foundation.Feedback
{
    /// <summary>
    /// 热门问题列表
    /// </summary>
    [DataContract]
    public class GetHotUserQuestionResponse : CloudResponseBase
    {
        [DataMember(Name = "data")]
        public IList<HotUserQuestion> HotHelpers { get; set; } = new List<HotUserQuestion>();
    }
}
