/*
 * Produces a soft pen tip whose pressure fades toward the newest point. Each incoming point enters
 * a queue at a tenth of its pressure, and every later point raises the eight most recent queued
 * points by one step, so a point gets back to its input pressure (clamped at 1.0) after eight more
 * points. When sixteen points are queued, the oldest eight are already restored and are returned
 * as finished stroke points. The queue's remaining tail is what StrokeTipCollection exposes and
 * what Redraw draws.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;

namespace Sytazo.Paint.Inks {
    public class SoftPenInkStrokeTipBuilder : DynamicRenderer.InkStrokeTipBuilder {
        private StylusPointQueue _strokeTipQueue;
        
        private StylusPointCollection _stylusPointCollection;

        public override StylusPointCollection AddPoint(StylusPoint stylusPoint, int timestamp = -1) {
            if (_strokeTipQueue == null) {
                _strokeTipQueue = new StylusPointQueue(18);
            }

            stylusPoint.PressureFactor /= Ratio(9);

            StylusPointQueue tempStrokeTipQueue = _strokeTipQueue;
            // Step i multiplies by Ratio(10-i)/Ratio(9-i), so the factors telescope: for an input
            // of 0.5 a point reads 0.05, then 0.083, 0.1, 0.172, 0.217, 0.278, 0.333, 0.4 and
            // finally 0.5.
            for (int i = 1; i <= 8 && tempStrokeTipQueue.Count - i >= 1; i++) {
                StylusPoint point = tempStrokeTipQueue[tempStrokeTipQueue.Count - i];
                float temp = (point.PressureFactor / Ratio(9 - i)) * Ratio(10 - i);
                point.PressureFactor = Math.Min(temp, 1.0f);
                tempStrokeTipQueue[tempStrokeTipQueue.Count - i] = point;
            }

            StylusPointCollection strokePointCollection = null;
            if (tempStrokeTipQueue.Count == 16) {
                strokePointCollection = new StylusPointCollection(stylusPoint.Description);
                // The first emitted point takes the second point's pressure if its own is lower,
                // so the flushed segment does not start thinner than its neighbour.
                StylusPoint temp1 = tempStrokeTipQueue.Dequeue();
                StylusPoint temp2 = tempStrokeTipQueue.Dequeue();
                if (temp1.PressureFactor < temp2.PressureFactor) {
                    temp1.PressureFactor = temp2.PressureFactor;
                }

                strokePointCollection.Add(temp1);
                strokePointCollection.Add(temp2);

                for (int i = 2; i < 8; i++) {
                    strokePointCollection.Add(tempStrokeTipQueue.Dequeue());
                }

                // A copy of the new queue head, given the last emitted pressure, closes the
                // segment so that it joins the tip that stays queued.
                StylusPoint temp = tempStrokeTipQueue[0];
                temp.PressureFactor = strokePointCollection[strokePointCollection.Count - 1].PressureFactor;
                strokePointCollection.Add(temp);
            }

            tempStrokeTipQueue.Enqueue(stylusPoint);
            return strokePointCollection;
        }

        public override StylusPointCollection StrokeTipCollection {
            get {
                if (_strokeTipQueue == null || _strokeTipQueue.Count == 0) {
                    return null;
                }

                if (_stylusPointCollection == null) {
                    _stylusPointCollection = new StylusPointCollection(_strokeTipQueue[0].Description, 18);
                }

                StylusPointCollection collectionData = _stylusPointCollection;
                _strokeTipQueue.CopyToStylusPointCollection(collectionData);

                return collectionData;
            }
        }

        public override void Redraw() {
            if (_strokeTipQueue == null || _strokeTipQueue.Count == 0) {
                return;
            }

            base.Redraw();
        }


        /// <summary>
        /// Pressure divisors by level; levels 7 and 8 fall through to level - 2, which gives 5 and
        /// 6.
        /// </summary>
        protected float Ratio(int level) {

            if (level == 1)
                return 1;
            if (level == 2)
                return 1.25f;
            if (level == 3)
                return 1.5f;
            if (level == 4)
                return 1.8f;
            if (level == 5)
                return 2.3f;
            if (level == 6)
                return 2.9f;
            if (level == 9)
                return 10f;

            return level - 2;
        }
    }
}
