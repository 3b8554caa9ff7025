/*
 * Code-behind for the downloading view; it only loads its markup.
 */
namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 展示下载中的信息的用户视图
    /// </summary>
    public partial class PhotoDownloadingView
    {
        public PhotoDownloadingView()
        {
            InitializeComponent();
        }
    }
}
