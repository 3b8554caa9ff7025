/*
 * Base for alignment drawers. The non-generic class exposes Draw, Settings and BoardPoint so
 * callers can drive any presenter, and the generic class casts the data to T and hands it to
 * OnRender. BoardPoint defaults to identity. Settings has no default and must be assigned before
 * drawing.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Settings;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    public abstract class AlignmentPresenter
    {
        internal abstract void Draw(DrawingContext dc, AlignmentData data);

        protected internal AlignmentSettings Settings { get; internal set; }
        protected internal Func<double, double, Point> BoardPoint { get; internal set; } = (x, y) => new Point(x, y);
    }

    public abstract class AlignmentPresenter<T> : AlignmentPresenter
        where T : AlignmentData
    {
        protected abstract void OnRender(DrawingContext dc, T data);

        internal sealed override void Draw(DrawingContext dc, AlignmentData data)
        {
            // Throws InvalidCastException when the data is not a T.
            this.OnRender(dc, (T)data);
        }
    }
}
