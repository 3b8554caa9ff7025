/*
 * Creates a value once, on the first read of Value, on the thread that constructed the object. The
 * synchronous factory is wrapped into a completed Task; Value calls CreateValue, takes Result and
 * keeps it in a Boxed wrapper, so a null or default result still counts as created.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Features.Utils
{
    /// <summary>
    /// 表示支持在线程或线程池上进行初始化的延迟加载分派器对象初始化。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class DispatcherLazy<T> : DispatcherObject
    {
        private readonly Func<Task<T>> _valueFactory;

        private readonly DispatcherLazyCreationMode _mode;

        private Boxed _box;

        /// <summary>
        /// 初始化 <see cref="DispatcherLazy{T}"/> 的新实例。
        /// </summary>
        /// <param name="valueFactory">创建对象实现 value 的方法。</param>
        /// <param name="mode">创建对象所使用的方式，默认仅在分派器线程上创建。</param>
        /// <exception cref="ArgumentNullException">传入了 <c>null</c> 作为 <paramref name="valueFactory"/>。</exception>
        /// <exception cref="InvalidEnumArgumentException">传入了无效的 <paramref name="mode"/>。</exception>
        public DispatcherLazy([NotNull] Func<T> valueFactory,
                              DispatcherLazyCreationMode mode = DispatcherLazyCreationMode.None)
        {
            if (valueFactory == null)
            {
                throw new ArgumentNullException(nameof(valueFactory));
            }

            // Rejects values outside DispatcherLazyCreationMode, such as a cast integer, with
            // InvalidEnumArgumentException.
            if (!Enum.IsDefined(typeof(DispatcherLazyCreationMode), mode))
            {
                throw new InvalidEnumArgumentException(nameof(mode), (int)mode, typeof(DispatcherLazyCreationMode));
            }

            // valueFactory runs inside the lambda before Task.FromResult, so its exceptions
            // surface directly rather than through a faulted task, and Result never waits.
            this._valueFactory = () => Task.FromResult(valueFactory());
            this._mode = mode;
        }

        public T Value
        {
            get
            {
                // If the factory throws, _box stays null and the next read calls the factory
                // again.
                if (this._box == null)
                {
                    this._box = new Boxed(this.CreateValue().Result);
                }

                return this._box.Value;
            }
        }

        private Task<T> CreateValue()
        {
            var valueFactory = this._valueFactory;

            if (this._mode == DispatcherLazyCreationMode.None)
            {
                // Throws InvalidOperationException when called from a thread other than the one
                // that created this object.
                this.VerifyAccess();
                return valueFactory();
            }

            // A mode that passes the constructor check but is not None fails only here, at the
            // first read of Value.
            throw new ArgumentOutOfRangeException("mode", "无效的 DispatcherLazyCreationMode 参数。");
        }

        private class Boxed
        {
            internal T Value;
            internal Boxed(T value)
            {
                this.Value = value;
            }
        }
    }
}
