/*
 * Shows a BoardMenuTouchVisualizerControl in an adorner over the board's render source and relays
 * its WaitEnough callback to the owner. The first ShowAndWait builds the layer, control and
 * adorner, and later calls only move and re-show the control. Close removes them and clears every
 * reference, so the next ShowAndWait rebuilds them.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Controls;

namespace Sytazo.Paint.Features.Transformation
{
    public class BoardMenuTouchVisualizer
    {
        private AdornerLayer _layer;

        private Adorner _adorner;

        private BoardMenuTouchVisualizerControl _visualizer;

        public void ShowAndWait(UIElement slide, Point position)
        {
            UIElement slideContainer = Board.GetRenderSource(slide);

            if (this._adorner == null)
            {
                this._layer = AdornerLayer.GetAdornerLayer(slide);

                // Without an adorner layer nothing is shown and _adorner stays null, so the next
                // call tries again.
                if (this._layer == null)
                {
                    return;
                }

                this._visualizer = new BoardMenuTouchVisualizerControl
                {
                    WaitEnough = this.OnWaitEnough
                };
                // The adorner is not hit-test visible, so touches pass through to the board
                // underneath.
                this._adorner = new ContentAdorner(slideContainer, this._visualizer)
                {
                    IsHitTestVisible = false
                };

                this._layer.Add(this._adorner);
            }

            // position is given in slide's coordinates and converted into those of slideContainer,
            // the element the adorner covers.
            this._visualizer.Position = slide.TranslatePoint(position, slideContainer);
            this._visualizer.Show();
        }

        public void Close()
        {
            if (this._adorner != null)
            {
                this._layer.Remove(this._adorner);
                this._visualizer.Close();
            }

            this._visualizer = null;
            this._layer = null;
            this._adorner = null;
        }

        private void OnWaitEnough()
        {
            this.WaitEnough?.Invoke();
        }

        public Action WaitEnough { get; set; }
    }
}
