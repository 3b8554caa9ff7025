/*
 * Throttles photo transform messages to ImFpsLimit and publishes them as
 * TransformPhotoFromPhotoShows through IPhotoShowsNotify; a newer message replaces one still held.
 */
using Sytazo.Composition;

namespace Sytazo.Norvavan.PhotoShows
{
    internal class 照片变换消息限制器 : 限制任务执行频率的类<TransformPhotoInfo>
    {
        /// <summary>
        /// Passing false creates no timer, so a held message goes out only with a later call that
        /// passes the interval or is key.
        /// </summary>
        public 照片变换消息限制器()
             : base(System.TimeSpan.FromSeconds(1d / InteractiveData.InjectAgency.AppConfigurator.Of<PhotoShowsConfiguration>().ImFpsLimit), false)
        {
        }

        protected override TransformPhotoInfo 合并(TransformPhotoInfo 上次合并后的消息, TransformPhotoInfo 正在添加的新消息)
        {
            LogAdapter.WriteInfoWhereRecordIsEnable($"[PhotoShows] 采集变换坐标 {Newtonsoft.Json.JsonConvert.SerializeObject(正在添加的新消息)}");
            return 正在添加的新消息;
        }

        protected override void 真正执行(TransformPhotoInfo 消息)
        {
            LogAdapter.WriteInfoWhereRecordIsEnable($"[PhotoShows] 发送变换坐标 {Newtonsoft.Json.JsonConvert.SerializeObject(消息)}");
            Container.Current.Get<IPhotoShowsNotify>().NotifyFromPhotoShows.Notify("TransformPhotoFromPhotoShows", 消息);
        }
    }
}
