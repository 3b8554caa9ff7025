/*
 * Keeps two process-wide concurrent maps. One caches an MD5 per presentation file path; the other
 * maps an MD5 to a SlideCacheInfo. Callers get the MD5 for a path first and then use it to store
 * or look up entries, so two paths with identical file content share one entry.
 */
using System.Collections.Concurrent;
using Sytazo.Diagnostics.Trace;
using Sytazo.Security;
using Sytazo.IxvaVex.PptAssistant.Helper;
using Sytazo.IxvaVex.Utils;

namespace Sytazo.IxvaVex.PptAssistant.PptService
{
    /// <summary>
    /// PPT缩略图缓存服务
    /// </summary>
    internal static class SlideCacheService
    {
        /// <summary>当前实例日志追踪器。</summary>
        private static readonly ILogTracer LogTracer;

        /// <summary>
        /// 每个ppt解析出Md5的缓存数据，有的情况会出现ppt已经关闭，无法计算Md5，这种情况会有空值，表示是新打开的ppt，正常计算即可
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> PptFileMd5Caches;

        /// <summary>
        /// 已解析的缓存记录，Key值为ppt文件的Md5值，value为对应的缓存信息
        /// </summary>
        private static readonly ConcurrentDictionary<string, SlideCacheInfo> AnalyzedIndexCaches;

        /// <summary>静态构造。</summary>
        static SlideCacheService()
        {
            PptFileMd5Caches            = new ConcurrentDictionary<string, string>();
            AnalyzedIndexCaches = new ConcurrentDictionary<string, SlideCacheInfo>();
            LogTracer                   = Tracer.BuildLogTracer(nameof(SlideCacheService));
        }

        /// <summary>获取并缓存ppt Md5信息</summary>
        public static string? GetAndCachePptFileMd5(string pptFile)
        {
            string? md5 = null;
            // A file that no longer exists but was hashed before returns its cached MD5.
            if (!File.Exists(pptFile) && PptFileMd5Caches.ContainsKey(pptFile))
            {
                return PptFileMd5Caches.FirstOrDefault(d => d.Key == pptFile).Value;
            }

            // An existing file is hashed directly and the result is cached under its path,
            // replacing any earlier value.
            if (File.Exists(pptFile))
            {
                SyntacticSugar.IgnoreException(LogTracer, () =>
                {
                    md5 = Md5SecurityUtility.GetMd5HashFromFile(pptFile);
                    PptFileMd5Caches.AddOrUpdate(pptFile, (s) => md5, (s, s1) => md5);
                }, memberName: nameof(GetAndCachePptFileMd5));

                // An empty result means the direct read failed. The file is copied to a temp .pptx
                // named by a new GUID, and the copy is hashed instead.
                if (string.IsNullOrEmpty(md5))
                {
                    // 说明当前文件被打开，无法计算MD5，复制一份出来再计算
                    SyntacticSugar.IgnoreException(LogTracer, () =>
                    {
                        var tempFile = Path.Combine(SIA.Path.GetTempFolder(), $"{Guid.NewGuid()}.pptx");
                        // The temp copy is deleted once it has been hashed.
                        try
                        {
                            File.Copy(pptFile, tempFile);
                            md5 = Md5SecurityUtility.GetMd5HashFromFile(tempFile);
                        }
                        finally
                        {
                            File.Delete(tempFile);
                        }
                        // Only reached if the copy and hash did not throw, so a failed copy leaves
                        // the earlier cache entry untouched.
                        PptFileMd5Caches.AddOrUpdate(pptFile, (s) => md5, (s, s1) => md5);
                    }, memberName: nameof(GetAndCachePptFileMd5));
                }
            }
            else
            {
                // Reached when the file is missing and was never cached, so the result is null.
                return md5;
            }

            return md5;
        }

        /// <summary>缓存对应的缩略图索引。</summary>
        /// <param name="md5">文档md5</param>
        /// <param name="cacheInfo">缓存信息</param>
        public static void CacheThumbnail(string md5, SlideCacheInfo cacheInfo)
        {
            // Blank keys are ignored, so a presentation without an MD5 is never cached.
            if (string.IsNullOrWhiteSpace(md5)) return;
            // The last write wins: a second call with the same MD5 replaces the earlier
            // SlideCacheInfo.
            AnalyzedIndexCaches.AddOrUpdate(md5, (s) => cacheInfo,
                (s, dictionary) => cacheInfo);
        }

        /// <summary>
        /// 加载当前PPT路径下已经生成的缩略图缓存
        /// </summary>
        /// <param name="md5">当前PPT的md5</param>
        /// <param name="cacheInfo">已经缓存的PPT解析信息</param>
        public static bool GetThumbnailCaches(string md5, out SlideCacheInfo? cacheInfo)
        {
            // Returns false with a null cacheInfo when the MD5 has not been cached.
            return AnalyzedIndexCaches.TryGetValue(md5, out cacheInfo);
        }
    }
}
