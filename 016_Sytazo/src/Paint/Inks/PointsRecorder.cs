/*
 * Accumulates stylus points per stroke id. RecordPoints appends each batch to a per-id buffer that
 * is created on first use, and callers later read the points back as a fresh collection, read the
 * stroke's start time, or discard the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Sytazo.Paint.Inks {
    internal class PointsRecorder {
        /// <summary>
        /// Per-stroke buffer: CreationTime is fixed when the first batch for an id arrives, and
        /// FinishedTime is refreshed on every later batch.
        /// </summary>
        private class StrokePointsRecorder {
            public StrokePointsRecorder() {
                this.CreationTime = DateTime.Now;
                this.StrokePoints = new List<StylusPoint>();
            }
            public DateTime CreationTime { get; }
            public DateTime FinishedTime { get; set; }
            public List<StylusPoint> StrokePoints { get; }
        }


        private readonly Dictionary<int, StrokePointsRecorder> _strokes = new Dictionary<int, StrokePointsRecorder>();

        internal void RecordPoints(int id, IEnumerable<StylusPoint> points) {
            if (!this._strokes.ContainsKey(id)) {
                this._strokes[id] = new StrokePointsRecorder();
            }

            this._strokes[id].StrokePoints.AddRange(points);
            this._strokes[id].FinishedTime = DateTime.Now;
        }

        /// <summary>
        /// Builds a new collection that keeps only X, Y and pressure of each point, so any other
        /// point properties are dropped; an unknown id throws KeyNotFoundException.
        /// </summary>
        internal StylusPointCollection GetRecordedPoints(int id) {
            return new StylusPointCollection(this._strokes[id].StrokePoints
                .Select(p => new StylusPoint(p.X, p.Y, p.PressureFactor)));
        }

        internal DateTime GetStrokeCreationTime(int id) {
            return this._strokes[id].CreationTime;
        }

        internal void Remove(int id) {
            if (this._strokes.ContainsKey(id)) {
                this._strokes.Remove(id);
            }
        }

        internal void Clear() {
            this._strokes.Clear();
        }
    }
}
