namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// Implicit values run from Unload 0 to DownloadCanceled 6; add new members at the end to keep
    /// the existing numbers.
    /// </summary>
    public enum DownloadState
    {
        /// <summary>
        /// 未下载
        /// </summary>
        Unload,

        /// <summary>
        /// 正在下载
        /// </summary>
        Downloading,

        /// <summary>
        /// 已下载
        /// </summary>
        Downloaded,

        /// <summary>
        /// 下载失败
        /// </summary>
        DownloadFailed,

        /// <summary>
        /// 禁用下载
        /// </summary>
        DisableDownload,

        /// <summary>
        /// 已加载到内存
        /// </summary>
        Cached,

        /// <summary>
        /// 下载取消
        /// </summary>
        DownloadCanceled
    }
}
