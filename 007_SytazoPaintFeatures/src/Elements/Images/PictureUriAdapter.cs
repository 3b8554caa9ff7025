using System;

namespace Sytazo.Paint.Features.Elements.Images
{
    /// <summary>
    /// uri适配器接口
    /// </summary>
    public interface IUriAdapter
    {
        /// <summary>
        /// 将输入uri变换， 变换后若调用path相关属性将返回正确的物理路径
        /// </summary>
        public Uri Adapt(Uri uri);

        /// <summary>
        /// 将输入变换回来，用于存档中uri的反向变换
        /// </summary>
        public Uri ReverseAdapt(Uri uri);
    }

    /// <summary>
    /// uri适配器工厂
    /// </summary>
    public class PictureUriAdapterFactory
    {
        /// <summary>
        /// One static adapter shared by the whole process; injecting null restores identity
        /// mapping.
        /// </summary>
        private static IUriAdapter _uriAdapter;

        /// <summary>
        /// 注入UriAdaptor
        /// </summary>
        /// <param name="uriAdapter"></param>
        public static void InjectUriAdapter(IUriAdapter uriAdapter)
        {
            _uriAdapter = uriAdapter;
        }

        /// <summary>
        /// 适配一个uri
        /// </summary>
        /// <param name="uri"></param>
        public static Uri AdaptUri(Uri uri)
        {
            // With nothing injected, URIs pass through unchanged in both directions.
            if (_uriAdapter == null)
            {
                return uri;
            }
            return _uriAdapter.Adapt(uri);
        }

        /// <summary>
        /// 反向适配一个uri
        /// </summary>
        /// <param name="uri"></param>
        public static Uri ReverseAdaptUri(Uri uri)
        {
            if (_uriAdapter == null)
            {
                return uri;
            }
            return _uriAdapter.ReverseAdapt(uri);
        }
    }
}
