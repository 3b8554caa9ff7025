/*
 * Throttles annotation positions to ImFpsLimit and publishes them as UpdateAnnotationPosition;
 * held positions are appended rather than replaced.
 */
using System.Linq;
using Sytazo.Composition;

namespace Sytazo.Norvavan.PhotoShows
{
    internal class 笔迹书写消息限制器 : 限制任务执行频率的类<UpdateAnnotationPositionInfo>
    {
        /// <summary>
        /// Passing true enables the timer, so positions held back are sent once the interval ends,
        /// even without a further call.
        /// </summary>
        public 笔迹书写消息限制器()
             : base(System.TimeSpan.FromSeconds(1d / InteractiveData.InjectAgency.AppConfigurator.Of<PhotoShowsConfiguration>().ImFpsLimit), true)
        {
        }

        protected override UpdateAnnotationPositionInfo 合并(UpdateAnnotationPositionInfo 上次合并后的消息, UpdateAnnotationPositionInfo 正在添加的新消息)
        {
            LogAdapter.WriteInfoWhereRecordIsEnable($"[PhotoShows] 采集书写坐标 {Newtonsoft.Json.JsonConvert.SerializeObject(正在添加的新消息)}");
            // Keeps arrival order: 3 held positions plus 2 new ones give 5, the held ones first; a
            // null AnnotationPositions on either side makes Concat throw.
            return new UpdateAnnotationPositionInfo
            {
                AnnotationPositions = 上次合并后的消息.AnnotationPositions.Concat(正在添加的新消息.AnnotationPositions).ToArray(),
            };
        }

        protected override void 真正执行(UpdateAnnotationPositionInfo 消息)
        {
            LogAdapter.WriteInfoWhereRecordIsEnable($"[PhotoShows] 发送书写坐标 {Newtonsoft.Json.JsonConvert.SerializeObject(消息)}");
            Container.Current.Get<IPhotoShowsNotify>().NotifyFromPhotoShows.Notify("UpdateAnnotationPosition", 消息);
        }
    }
}
