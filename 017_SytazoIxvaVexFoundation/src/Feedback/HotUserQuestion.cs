using System.Runtime.Serialization;

namespace Sytazo.IxvaVex.Foundation.Feedback
{
    /// <summary>
    /// 热门问题
    /// </summary>
    [DataContract]
    public class HotUserQuestion
    {
        [DataMember(Name = "id")]
        public string Id { get; set; } = string.Empty;

        [DataMember(Name = "name")]
        public string Name { get; set; } = string.Empty;

        [DataMember(Name = "url")]
        public string Url { get; set; } = string.Empty;
    }
}
