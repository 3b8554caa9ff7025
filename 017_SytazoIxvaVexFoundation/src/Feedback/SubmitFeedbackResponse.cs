using System.Runtime.Serialization;

namespace Sytazo.IxvaVex.Foundation.Feedback
{
    [DataContract]
    public class SubmitFeedbackResponse : CloudResponseBase
    {
    }
}
