using System.Collections.Generic;
using System.Threading.Tasks;
using Sytazo.Documents;
namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 定义供 <see cref="IPhotoShowsViewModel"/>访问的 <see cref="PhotoShowsBoard"/> 公共接口
    /// </summary>
    public interface IPhotoShowsBoardProxy
    {
        /// <summary>
        /// 返回是否處於“放大显示”状态
        /// </summary>
        bool IsShowingSinglePhoto { get; }

        bool CanGoBack { get; }

        /// <summary>
        /// The same id form that GotoPreviousPhotoAsync and GotoNextPhotoAsync return.
        /// </summary>
        string CurrentPhotoId { get; }

        /// <summary>
        /// A position in the UI, separate from CurrentPhotoId.
        /// </summary>
        int CurrentPhotoUIIndex { get; }

        int PhotoCount { get; }

        /// <summary>
        /// Takes photo ids, not images, in the same form as CurrentPhotoId and the view model's
        /// PhotoIds.
        /// </summary>
        Task AddPhotosAsync(IEnumerable<string> photoIds);

        /// <summary>
        /// 清理操作
        /// </summary>
        Task ClearAsync();

        /// <summary>
        /// 清除标注
        /// </summary>
        Task<bool> ClearAnnotationsAsync(string operationId);

        /// <summary>
        /// 撤销操作
        /// </summary>
        Task<IOperation> UndoAsync();

        /// <summary>
        /// 退出照片放大状态
        /// </summary>
        /// <returns>是否真的退出了任何“放大显示”状态</returns>
        Task<bool> ExitEnlargePhotoAsync();

        /// <summary>
        /// 放大图片
        /// </summary>
        /// <param name="photoId">Id of photo that will be enlarged</param>
        Task EnlargePhotoAsync(string photoId);

        /// <summary>
        /// 图片放大
        /// </summary>
        /// <returns>返回当前图片的变换状态，包括缩放、偏移及旋转</returns>
        Task<PhotoTransformState> PhotoZoomInAsync();

        /// <summary>
        /// 图片缩小
        /// </summary>
        /// <returns>返回当前图片的变换状态，包括缩放、偏移及旋转</returns>
        Task<PhotoTransformState> PhotoZoomOutAsync();

        /// <summary>
        /// 图片旋转
        /// </summary>
        /// <returns>返回当前图片的变换状态，包括缩放、偏移及旋转</returns>
        Task<PhotoTransformState> PhotoRotateAsync();

        /// <summary>
        /// 获取需要插入演示文档中的图片
        /// </summary>
        /// <returns>返回需要插入演示文档中的图片及各图片对应的位置信息</returns>
        Task<IntertingPhotoDetailsInfo> GetToInsertPhotosAsync();

        /// <summary>
        /// 展开前一张图片
        /// </summary>
        /// <returns>返回当前图片的 ID</returns>
        Task<string> GotoPreviousPhotoAsync();

        /// <summary>
        /// 展开下一张图片
        /// </summary>
        /// <returns>返回当前图片的 ID</returns>
        Task<string> GotoNextPhotoAsync();

        /// <summary>
        /// 获取“技术示教演示”要反馈到演示文档的各项状态
        /// </summary>
        Task<PhotoShowsBoardState> GetAllStatesAsync();

        /// <summary>
        /// 进入标注状态
        /// </summary>
        Task StartAnnotatingAsync();

        /// <summary>
        /// 退出标注状态
        /// </summary>
        Task StopAnnotatingAsync();

        /// <summary>
        /// Color is given as a string and width as an integer pen size.
        /// </summary>
        Task SetAnnotationPenAsync(string color, int width);
    }
}
