/*
 * Maps file extensions to ordered lists of adapter creators and builds adapters from them. The
 * constructor registers the built-in formats, putting the animation adapter ahead of the bitmap
 * adapter for gif. Later registrations append to an extension's list and remove the extension from
 * the known-unsupported set. Every entry point passes its input through
 * ExtractExtensionWithVerify, which strips the dot and lower-cases any extension the name carries;
 * input with no dot is used as given. CreateAdapter instantiates candidates in list order and
 * returns the first whose CanHandle accepts the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Storage;
using Sytazo.Paint.Framework;
using System.Linq;
using System.Diagnostics;

namespace Sytazo.Paint.Features.Elements.Images
{
    /// <summary>
    /// 图片模型工厂
    /// </summary>
    public class PictureFactory
    {
        /// <summary>
        /// 构造函数，用于注册内置的图片适配器
        /// </summary>
        public PictureFactory()
        {
            // A single creator instance is shared by every extension below, so AreSameAdapterType
            // sees the same Type for all of them.
            var bitmapAdapterCreator = new PictureAdapterCreator(typeof(BitmapAdapter), () => new BitmapAdapter());
            // Windows7 下调用 BitmapFrame.Create 解码 Gif 文件会出现一些问题, 所以对 Gif 文件拓展了一个独立的 Adapter
            var gifAdapterCreator = new PictureAdapterCreator(typeof(AnimationImageAdapter), () => new AnimationImageAdapter());
            // Keys are lower-case without a dot, matching what ExtractExtension produces for file
            // names.
            _adapterCreationDictionary = new Dictionary<string, PictureAdapterCreators>
            {
                // .gif
                // 优先级：AnimationImageAdapter > BitmapAdapter
                {"gif", new PictureAdapterCreators { gifAdapterCreator, bitmapAdapterCreator }},
                // .bmp
                {"bmp", new PictureAdapterCreators {bitmapAdapterCreator}},
                // .tif / .tiff
                {"tif", new PictureAdapterCreators {bitmapAdapterCreator}},
                {"tiff", new PictureAdapterCreators {bitmapAdapterCreator}},
                // .jpg / .jpeg / .jpe
                {"jpg", new PictureAdapterCreators {bitmapAdapterCreator}},
                {"jpeg", new PictureAdapterCreators {bitmapAdapterCreator}},
                {"jpe", new PictureAdapterCreators {bitmapAdapterCreator}},
                // .png
                {"png", new PictureAdapterCreators {bitmapAdapterCreator}},
                {"pns", new PictureAdapterCreators {bitmapAdapterCreator}},
            };
        }

        /// <summary>
        /// 已知不支持的扩展名
        /// </summary>
        private static readonly HashSet<string> KnownUnsupportedFiles = new HashSet<string>
        {
            // 微软元文件
            "emf", "wmf",
            // 二进制大对象
            "psd", "pdd", "psb", "eps", "rle", "dib", "dcm", "dc3", "dic",
            // 交换文件
            "iff", "tdi",
            // 其他
            "jpf", "jpx", "jp2", "j2c", "j2k", "jpc", "jps", "pcx", "pdf", "pdp", "raw", "pxr",
            "pbm", "pgm", "ppm", "pnm", "pfm", "pam", "sct", "tga", "vda", "icb", "vst", "mpo"
        };

        // 扩展名与图片适配器的对应表
        private readonly Dictionary<string, PictureAdapterCreators> _adapterCreationDictionary;

        /// <summary>
        /// 根据扩展名判断是否可能支持，对于不可能支持的扩展名可以免去一次遍历匹配的过程。
        /// </summary>
        /// <param name="fileExtension">文件扩展名，可以带前导点。</param>
        /// <returns>true 如果可能支持这个格式的图像。</returns>
        public bool MaySupport([NotNull]string fileExtension)
        {
            fileExtension = ExtractExtensionWithVerify(fileExtension, nameof(fileExtension));
            // Returns true for any registered extension and for any extension not on the
            // unsupported list. For example, "webp" gives true even though nothing is registered
            // for it, while "psd" gives false until it is registered.
            return _adapterCreationDictionary.ContainsKey(fileExtension) || !KnownUnsupportedFiles.Contains(fileExtension);
        }

        /// <summary>
        /// 根据扩展名判断该加载方式是否已注册
        /// </summary>
        /// <param name="fileExtension">文件扩展名，可以带前导点。</param>
        /// <returns>true 如果已注册。</returns>
        public bool IsRegistered([NotNull]string fileExtension)
        {
            fileExtension = ExtractExtensionWithVerify(fileExtension, nameof(fileExtension));
            return _adapterCreationDictionary.ContainsKey(fileExtension);
        }

        internal bool AreSameAdapterType(string fileName1, string fileName2)
        {
            // Only the first, highest-priority creator's type is compared for each name. An
            // unregistered extension makes GetRegisteredAdapterTypes throw KeyNotFoundException
            // rather than return false.
            PictureAdapterCreator first = GetRegisteredAdapterTypes(fileName1).FirstOrDefault();
            PictureAdapterCreator second = GetRegisteredAdapterTypes(fileName2).FirstOrDefault();
            return first?.PictureAdapterType == second?.PictureAdapterType;
        }

        internal bool AreSameAdapterType(PictureAdapter adapter, string newName)
        {
            // Reads adapter.FileInfo.Name, so the adapter must already have been initialised with
            // a file.
            var currentAdapterCreators = GetRegisteredAdapterTypes(adapter.FileInfo.Name).FirstOrDefault();

            var newNameAdapterCreators = GetRegisteredAdapterTypes(newName).FirstOrDefault();
            if (currentAdapterCreators != null && newNameAdapterCreators != null &&
                currentAdapterCreators.PictureAdapterType == newNameAdapterCreators.PictureAdapterType)
            {
                var type = adapter.GetType();
                // The live adapter must also be that type or derive from it, and accept the new
                // name through CanHandle. For example, a gif adapter renamed to "b.gif" passes,
                // but "b.png" fails because png's first creator is the bitmap adapter.
                if (type == currentAdapterCreators.PictureAdapterType || type.IsSubclassOf(currentAdapterCreators.PictureAdapterType))
                {
                    if (adapter.CanHandle(newName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// This method need to use reflection to create adapter.
        /// Recommend using RegisterPictureAdapter instead.
        /// </summary>
        /// <param name="fileExtension">指定要加载的文件扩展名</param>
        [Obsolete("此方法需要用到反射进行创建适配器，性能较低。推荐采用 RegisterPictureAdapter 代替")]
        public void RegisterAdapter<T>([NotNull]string fileExtension) where T : PictureAdapter
        {
            fileExtension = ExtractExtensionWithVerify(fileExtension, nameof(fileExtension));
            RegisterAdapterPrivate(fileExtension, typeof(T));
        }

        /// <summary>
        /// This method need to use reflection to create adapter.
        /// Recommend using RegisterPictureAdapter instead.
        /// </summary>
        /// <param name="fileExtension">指定要加载的文件扩展名</param>
        [Obsolete("此方法需要用到反射进行创建适配器，性能较低。推荐采用 RegisterPictureAdapter 代替")]
        public void RegisterAdapter([NotNull]string fileExtension, [NotNull]Type adapterType)
        {
            fileExtension = ExtractExtensionWithVerify(fileExtension, nameof(fileExtension));
            if (adapterType == null)
            {
                throw new ArgumentNullException("adapterType");
            }

            // IsSubclassOf excludes PictureAdapter itself. The type also needs a public
            // parameterless constructor for the reflection-based creator to work.
            if (!adapterType.IsSubclassOf(typeof(PictureAdapter)))
            {
                throw new ArgumentException($"{adapterType} is not subclass of {nameof(PictureAdapter)}.", "adapterType");
            }

            RegisterAdapterPrivate(fileExtension, adapterType);
        }

        /// <summary>
        /// 默认讲优先使用该方式进行注册
        /// </summary>
        /// <param name="fileExtension">指定要加载的文件扩展名</param>
        public void RegisterPictureAdapter<T>(string fileExtension) where T : PictureAdapter, new()
        {
            fileExtension = ExtractExtensionWithVerify(fileExtension, nameof(fileExtension));
            // The new() constraint lets a plain lambda create the adapter instead of reflection.
            RegisterAdapterPrivate(fileExtension, typeof(T), () => new T());
        }

        internal PictureAdapter CreateAdapter([NotNull]string fileName)
        {
            // Select is lazy, so creators run one at a time and stop at the first adapter whose
            // CanHandle is true. Rejected adapters are discarded uninitialised, and null is
            // returned when none accepts.
            var picture = GetRegisteredAdapterTypes(fileName).Select(temp => temp.CreatePictureAdapter()).
                FirstOrDefault(temp => temp.CanHandle(fileName));
            return picture;
        }

        /// <summary>
        /// 绑定Adapter相关的文件
        /// </summary>
        /// <param name="fileExtension">扩展文件名</param>
        /// <param name="adapterType">Adapter类型</param>
        /// <param name="creator">Adapter创建器, 如果不指定, 默认将使用反射创建</param>
         private void RegisterAdapterPrivate([NotNull]string fileExtension, [NotNull]Type adapterType, Func<PictureAdapter> creator = null)
        {
            // New creators go to the end of an existing list, so built-in ones keep priority.
            // Registering the same type twice adds a second entry.
            if (_adapterCreationDictionary.ContainsKey(fileExtension))
            {
                _adapterCreationDictionary[fileExtension].Add(new PictureAdapterCreator(adapterType, creator));
            }
            else
            {
                _adapterCreationDictionary.Add(fileExtension, new PictureAdapterCreators{new PictureAdapterCreator(adapterType, creator)});
            }
            // KnownUnsupportedFiles is static, so this removal affects every factory instance.
            if (KnownUnsupportedFiles.Contains(fileExtension))
            {
                KnownUnsupportedFiles.Remove(fileExtension);
            }
        }

        /// <summary>
        /// 根据文件路径返回扩展PictureAdapter
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [NotNull]
        private PictureAdapterCreators GetRegisteredAdapterTypes([NotNull]string fileName)
        {
            string ext = ExtractExtensionWithVerify(fileName, nameof(fileName));
            PictureAdapterCreators adapterTypes;
            if (_adapterCreationDictionary.TryGetValue(ext, out adapterTypes))
            {
                return adapterTypes;
            }
            // An unregistered extension throws instead of yielding an empty list, so callers such
            // as CreateAdapter rely on the extension being registered.
            throw new KeyNotFoundException("File extension " + ext + " is not registered for PictureAdapter.");
        }

        [NotNull]
        private static string ExtractExtensionWithVerify(string fileNameOrExtension, string paramName)
        {
            VerifyNotEmptyOrWhiteSpaceString(fileNameOrExtension, paramName);
            return ExtractExtension(fileNameOrExtension);
        }

        [DebuggerStepThrough]
        private static void VerifyNotEmptyOrWhiteSpaceString(string @string, string paramName)
        {
            // Null, empty and whitespace-only input is rejected with ArgumentException, not
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(@string))
            {
                throw new ArgumentException("Param " + paramName + " is an empty string.", paramName);
            }
        }

        [NotNull]
        private static string ExtractExtension(string fileName)
        {
            string ext = Path.GetExtension(fileName);
            // For example, "C:\a\Photo.JPG" gives ".JPG", then "jpg", and ".PNG" gives "png". A
            // bare "PNG" has no extension and is returned unchanged, upper case included.
            ext = string.IsNullOrEmpty(ext) ? null : ext.Substring(1).ToLowerInvariant();
            return ext ?? fileName;
        }
    }

    /// <summary>
    /// 图片约束器
    /// </summary>
    internal class PictureAdapterCreator
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="pictureAdapterType">图片约束类型</param>
        /// <param name="pictureAdapterCreator">指定创建器</param>
        public PictureAdapterCreator(Type pictureAdapterType, Func<PictureAdapter> pictureAdapterCreator = null)
        {
            // Without a creator delegate, each CreatePictureAdapter call uses
            // Activator.CreateInstance on the stored type.
            PictureAdapterType = pictureAdapterType;
            //如果不指定创建一个反射实例函数
            Creator = pictureAdapterCreator ?? (() => (PictureAdapter)Activator.CreateInstance(PictureAdapterType));
        }

        /// <summary>
        /// 绑定的类型
        /// </summary>
        public Type PictureAdapterType { get; }

        /// <summary>
        /// 约束方创建器
        /// </summary>
        private Func<PictureAdapter> Creator { get; }

        /// <summary>
        /// 创建约束器
        /// </summary>
        /// <returns></returns>
        public PictureAdapter CreatePictureAdapter()
        {
            return Creator.Invoke();
        }
    }

    /// <summary>
    /// 图片约束创建器
    /// </summary>
    internal class PictureAdapterCreators : List<PictureAdapterCreator>
    {
    }
}
