/*
 * Holds the element an IModeHitTestProvider works for and finds its slide lazily: Slide.GetSlide
 * runs on the first read of Slide, and the result is reused.
 */
using System;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 参考模式保存的具体信息计算命中测试和分割。
    /// </summary>
    public sealed class SpecifiedModeHitTestProvider : IModeHitTestProvider
    {
        private readonly Lazy<Slide> _slideLazy;

        public Slide Slide => _slideLazy.Value;

        public Element Element { get; }

        public SpecifiedModeHitTestProvider([NotNull] Element element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            // Passing false selects Lazy's non-thread-safe mode, in which a factory exception is
            // cached and rethrown.
            this._slideLazy = new Lazy<Slide>(() => Slide.GetSlide(element), false);
            this.Element = element;
        }
    }
}
