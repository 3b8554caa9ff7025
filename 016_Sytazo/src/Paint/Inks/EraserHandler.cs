/*
 * Base eraser with empty virtual callbacks for the erase lifecycle and for erasing along points,
 * so subclasses override only the ones they need. Unless overridden, OnErasingCompleted returns
 * null, the default for the IOperation interface.
 */
using System.Collections.Generic;
using System.Windows;
using Sytazo.Documents;

namespace Sytazo.Paint.Inks
{
    public class EraserHandler
    {
        public Size EraserSize { get; set; }

        public bool CanActivateEventHelper { get; set; } = true;

        public virtual string SlideId { get; }

        public virtual void OnErasingStarted()
        {
        }

        public virtual void OnErasingSectionStarted(Point point)
        {
        }

        public virtual void OnErasingSectionCompleted()
        {
        }

        public virtual IOperation OnErasingCompleted()
        {
            return default;
        }

        public virtual void OnPreviewErasingCompleted()
        {

        }

        public virtual void OnErasingCanceled()
        {
        }

        public virtual void EraseCore(IList<Point> points)
        {
        }
    }
}
