/*
 * When an element's bounds change, pans the board so the new bounds come into view, then raises
 * OnChanged with null event args.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Controls.Navigation.AttractiveSpotTranslator
{
    internal class BoundsChangedTranslator
    {
        public BoundsChangedTranslator(
            Element element,
            Rect oldBounds,
            Rect newBounds,
            IBoardTranslator boardTranslator,
            BoardBoundsCalculator calculator)
        {
            Element = element;
            OldBounds = oldBounds;
            NewBounds = newBounds;
            Calculator = calculator;
            BoardTranslator = boardTranslator;
        }

        public Element Element { get; }
        private IBoardTranslator BoardTranslator { get; }
        private BoardBoundsCalculator Calculator { get; }
        private Rect OldBounds { get; }
        private Rect NewBounds { get; }
        public event EventHandler OnChanged;

        public void OnBoundsChanged()
        {
            var newBounds = NewBounds;
            // TranslateToBounds supplies an offset for the new bounds. Only an exactly zero vector
            // falls back to RecycleArea, and the result goes to the board translator even if
            // RecycleArea also returns zero.
            var offset = Calculator.TranslateToBounds(newBounds);
            if (offset.Equals(default))
                offset = Calculator.RecycleArea();
            BoardTranslator.Translate(offset);
            
            OnChanged?.Invoke(this, null);
        }
    }
}
