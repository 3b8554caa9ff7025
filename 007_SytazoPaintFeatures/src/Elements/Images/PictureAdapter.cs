/*
 * Base for per-format picture adapters. Initialize stores the file, asks the subclass to build its
 * presenter and then runs OnInitialized. Terminate runs OnTerminating and drops the presenter and
 * file even if that hook throws. Save and restore calls, the viewbox, the single-frame flag and
 * CanHandle are virtual hooks with neutral defaults: a unit viewbox, not single-frame, and
 * acceptance of any file name. The FileInfo setter raises OnSourceChanged only for a real path
 * change away from an existing file.
 */
using System.Windows;
using IOPath = System.IO.Path;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Images
{
    /// <summary>
    /// 图片约束器
    /// </summary>
    public abstract class PictureAdapter
    {
        #region Base - 基本

        /// <summary>
        /// 获取图片原始大小
        /// </summary>
        public abstract Size OriginalSize { get; }

        /// <summary>
        /// 创建图片约束器的主要表现
        /// </summary>
        /// <returns></returns>
        protected abstract FrameworkElement CreatePresenterCore();

        /// <summary>
        /// 实例化该图片约束器
        /// </summary>
        /// <param name="file">文件信息</param>
        internal void Initialize(FileInfo file)
        {
            // FileInfo must be assigned before CreatePresenterCore, because subclasses read its
            // path there. On the first assignment _file is still null, so no OnSourceChanged is
            // raised.
            FileInfo = file;
            Presenter = CreatePresenterCore();
            OnInitialized();
        }

        /// <summary>
        /// 释放图片约束器
        /// </summary>
        internal void Terminate()
        {
            // The finally block clears the presenter and file even when OnTerminating throws, so
            // the exception still propagates but the adapter is left empty.
            try
            {
                OnTerminating();
            }
            finally
            {
                Presenter = null;
                _file = null;
            }
        }

        /// <summary>
        /// 实例化后执行的函数
        /// </summary>
        protected virtual void OnInitialized()
        {
        }

        /// <summary>
        /// 释放前可重写的函数
        /// </summary>
        protected virtual void OnTerminating()
        {
        }

        /// <summary>
        /// 获取图片主要表现类
        /// </summary>
        protected internal FrameworkElement Presenter { get; private set; }
        #endregion

        #region Save - 储存

        /// <summary>
        /// 添加保存信息
        /// </summary>
        /// <param name="info">图片保存信息</param>
        internal void AppendSaveInfo(PictureSaveInfo info)
        {
            AppendSaveInfoCore(info);
        }

        /// <summary>
        /// 应用储存信息
        /// </summary>
        /// <param name="info"></param>
        internal void ApplySaveInfo(PictureSaveInfo info)
        {
            ApplySaveInfoCore(info);
        }
        #endregion

        #region File - 文件

        // 当前图片的文件信息
        private FileInfo _file;

        /// <summary>
        /// 图片源
        /// </summary>
        /// <value>
        /// 图片的绝对路径。
        /// </value>
        protected internal FileInfo FileInfo
        {
            get => _file;
            internal set
            {
                // 仅当两者不为同一实例，且路径不同时才进行更改
                if (_file?.FullName != value?.FullName)
                {
                    // 保存旧的路径
                    var oldValue = _file;

                    // 更新当前路径
                    var newValue = value;
                    _file = value;

                    // 调用虚函数
                    if (oldValue != null)
                    {
                        // The comparison above is by FullName, so a new FileInfo for the same path
                        // is ignored. A change from null, such as the first file, raises nothing,
                        // while a change to null raises with newValue null.
                        OnSourceChanged(oldValue.FullName, newValue?.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// 源修改
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        [SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数", Justification = "<挂起>")]
        protected virtual void OnSourceChanged(string oldValue, string newValue)
        {
        }

        #endregion

        #region ViewBox - 视窗

        /// <summary>
        /// 获取或设置视窗
        /// </summary>
        protected internal virtual Rect Viewbox { get => new Rect(0, 0, 1, 1); set { } }
        #endregion

        #region Utility - 工具

        /// <summary>
        /// 获取是否单帧图片
        /// </summary>
        protected internal virtual bool IsSingleFrameBitmap { get => false; }

        /// <summary>
        /// 添加保存信息
        /// </summary>
        /// <param name="info">图片保存信息</param>
        protected virtual void AppendSaveInfoCore(PictureSaveInfo info)
        {
        }

        /// <summary>
        /// 应用储存信息
        /// </summary>
        /// <param name="info"></param>
        protected virtual void ApplySaveInfoCore(PictureSaveInfo info)
        {
        }
        #endregion
        /// <summary>
        /// PictureFactory.CreateAdapter uses this to pick the first registered adapter that accepts
        /// a file name, and AreSameAdapterType uses it to check a rename. The default accepts every
        /// name.
        /// </summary>
        protected internal virtual bool CanHandle(string fileName)
        {
            return true;
        }
    }
}
