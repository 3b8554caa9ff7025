/*
 * Gives each downloading view, in grid or single layout alike, a new PhotoDownloadingViewModel
 * from FromPhotoId for its photo id.
 */
namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 展示下载中的信息的网格视图
    /// </summary>
    internal class PhotoDownloadingGridView : PhotoShowsGridView<PhotoDownloadingView>
    {
        // 在应用网格布局的元素时触发
        protected override void OnApplyingGridElement(PhotoDownloadingView view, string id)
        {
            view.DataContext = PhotoDownloadingViewModel.FromPhotoId(id);
        }

        // 在应用单张显示的元素时触发
        protected override void OnApplyingSingleElement(PhotoDownloadingView view, string id)
        {
            view.DataContext = PhotoDownloadingViewModel.FromPhotoId(id);
        }
    }
}
