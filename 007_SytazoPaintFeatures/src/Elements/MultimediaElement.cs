/*
 * Base element for media backed by a Uri source. Setting Source calls the OnSourceChanged hook
 * only on a real change. Subclasses can validate the source with CheckSource and fill FileName
 * from it with CheckFileName. Sources are rewritten through a process-wide list of
 * ISourceInterpreter objects registered with AddSourceInterpreter; the first one whose IsMatch
 * accepts a Uri handles it, so registration order sets priority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation.Peers;
using Sytazo.Paint.Features.Automation.Peer;
using Sytazo.Paint.Framework;
using Sytazo.IO;
using System.IO;
using System.Threading.Tasks;

namespace Sytazo.Paint.Features.Elements {
    /// <summary>
    /// 多媒体元素
    /// </summary>
    public class MultimediaElement : Element {
        /// <summary>
        /// This list is shared by every instance and every derived type, and entries are only ever
        /// added.
        /// </summary>
        private static readonly List<ISourceInterpreter> Interpreters = new List<ISourceInterpreter>();

        private Uri _source;

        /// <summary>
        /// 文件全名（包括扩展名）
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 资源
        /// </summary>
        public virtual Uri Source
        {
            get { return _source; }
            set
            {
                // Uri equality compares values, so assigning an equal Uri, or null over null, does
                // not raise OnSourceChanged.
                if (Equals(value, _source)) return;

                _source = value;
                OnSourceChanged();
            }
        }

        /// <summary>
        /// 源对象改变。
        /// </summary>
        protected virtual void OnSourceChanged() { }
        /// <summary>
        /// 检查源。
        /// </summary>
        protected void CheckSource() {
            if (Source == null)
                throw new InvalidOperationException(GetType().Name + " source is null.");

            if (!Source.IsAbsoluteUri)
                throw new FileNotFoundException(GetType().Name + " source file is relative source, not support now. " + Source.OriginalString);

            // The disk is checked only for file URIs whose original text starts with the file
            // scheme; a Uri built from a plain local path is also IsFile but skips the existence
            // check.
            if (Source.IsFile && !File.Exists(Source.LocalPath) &&
                              Source.OriginalString.StartsWith(Uri.UriSchemeFile, StringComparison.CurrentCultureIgnoreCase))
                throw new FileNotFoundException(GetType().Name + " source file is not exists. " + Source.OriginalString);
        }

        /// <summary>
        /// 检查或更新文件名。
        /// </summary>
        protected void CheckFileName() {
            try {
                if (!string.IsNullOrWhiteSpace(FileName))
                    return;

                if(Source.IsFile)
                    FileName = Path.GetFileName(Source.LocalPath);
            }
            catch (ArgumentException e) {
                // Errors are logged and swallowed, so a failure leaves FileName unchanged; a null
                // Source also ends in the general catch below.
                Log.Error("CheckFileName\n " + Source.LocalPath, e);
            }
            catch (Exception e) {
                Log.Error("CheckFileName", e);
            }
        }

        /// <summary>
        /// 添加Source解析器
        /// </summary>
        /// <param name="interpreter"></param>
        public static void AddSourceInterpreter(ISourceInterpreter interpreter) {
            if (interpreter == null)
                throw new ArgumentNullException("Source解析器不允许为null。");

            // Additions are serialized by locking on the list itself.
            lock (Interpreters) {
                Interpreters.Add(interpreter);
            }
        }

        /// <summary>
        /// 解析资源对象。
        /// </summary>
        /// <param name="source">资源对象。</param>
        /// <returns>资源对象。</returns>
        protected Uri ParseSource(Uri source) {
            if (null == source)
                return null;

            // The first registered interpreter that matches wins; when none matches, this
            // synchronous version returns null rather than the source it was given.
            var interpreter = Interpreters?.FirstOrDefault(item => item.IsMatch(source));
            if (null == interpreter) return null;

            return interpreter.ParseSource(source);
        }

        /// <summary>
        /// 解析资源对象。
        /// </summary>
        /// <param name="source">资源对象。</param>
        /// <returns>资源对象。</returns>
        protected internal static Task<Uri> ParseSourceAsync(Uri source) {
            if (null == source)
                return null;

            var interpreter = Interpreters?.FirstOrDefault(item => item.IsMatch(source));
            // Unlike ParseSource, an unmatched Uri is handed back unchanged as a completed task.
            if (null == interpreter)
                return Task.FromResult(source);

            return interpreter.ParseSourceAsync(source);
        }
        
        /// <summary>
        /// Exposes the element to UI Automation through its own peer type.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer() {
            return new MultimediaElementAutomationPeer(this);
        }
    }
}
