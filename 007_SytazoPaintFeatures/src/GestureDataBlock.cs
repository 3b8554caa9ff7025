/*
 * Holds the state of one touch manipulation on a Board: counters, translation, recent scale
 * factors, traced touch points and the element being manipulated. RestoreTask is a DispatcherTask
 * built with 100 and a callback that first restores the board's previous mode. With no Element,
 * the callback records a ManipulationGestureOperation in the board's undo/redo provider. Otherwise
 * it may snap the element's rotation and then ends the element's operation. The constructor leaves
 * TracePoints null, so it must be assigned before RecordPoints is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Documents;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Features
{
    internal class GestureDataBlock
    {
        public int ManipulationCount { get; set; }
        public Point OriginalPoint { get; set; }
        public Vector TotalTranslation { get; set; }
        public Mode PreviousMode { get; set; }
        public bool IsScaling { get; set; }
        public Dictionary<int, List<TouchPoint>> TracePoints { get; set; }
        public DispatcherTask RestoreTask { get; private set; }
        public FixedQueue<double> RecentScaleValue { get; private set; }

        /// <summary>
        /// The gesture counts as smooth until five scale values are queued. After that it counts as
        /// smooth only if all recent values are on the same side of 1: 1.1, 1.2, 1.0, 1.05, 1.3 is
        /// smooth, while 1.1, 0.9, … is not. A value of exactly 1 fits either side.
        /// </summary>
        public bool IsScaleSmoothly
        {
            get
            {
                if (RecentScaleValue.Count >= RecentScaleValue.MaxCount)
                {
                    if (RecentScaleValue.All(x => x >= 1) || RecentScaleValue.All(x => x <= 1))
                    {
                        return true;
                    }

                    return false;
                }

                return true;
            }
        }

        public double OldScale { get; set; }
        public Vector OldOffset { get; set; }

        private readonly Board _board;

        public GestureDataBlock(Board board)
        {
            _board = board;
            RecentScaleValue = new FixedQueue<double>(5);
            RestoreTask = new DispatcherTask(100, () =>
            {
                _board.Mode = PreviousMode;
                if (Element == null)
                {
                    // 画板操作
                    var operation = new ManipulationGestureOperation(_board, OldScale, OldOffset, _board.ContentScale, _board.ContentOffset);
                    _board.UndoRedoProvider.Insert(operation);
                }
                else
                {
                    // 图形操作
                    if (CanRotate)
                    {
                        // When Item2 of the FindNearestMinAngle result is below 7, the element's
                        // rotation is replaced by Item1.
                        var tuple = SelectionRotateTransformer.FindNearestMinAngle(Element.Rotation);
                        if (tuple.Item2 < 7)
                        {
                            Element.Rotation = tuple.Item1;
                        }
                    }

                    Element.EndOperation();
                }
            });
        }

        public Element Element { get; set; }
        public PermittedTransforms PermittedTransforms { get; set; }
        public bool CanRotate { get; set; }
        public double OldRotation { get; set; }

        public void RecordPoints(IEnumerable<IManipulator> manipulators)
        {
            foreach (var manipulator in manipulators)
            {
                // Each manipulator Id gets its own list on first sight, and every call appends a
                // timestamped position measured relative to the board.
                if (!TracePoints.ContainsKey(manipulator.Id))
                {
                    TracePoints.Add(manipulator.Id, new List<TouchPoint>());
                }

                TracePoints[manipulator.Id].Add(new TouchPoint(DateTime.Now, manipulator.GetPosition(_board)));
            }
        }

        public DateTime? TouchStartedTime { get; set; }
        public DateTime? ManipulationStartedTime { get; set; }
    }
}
