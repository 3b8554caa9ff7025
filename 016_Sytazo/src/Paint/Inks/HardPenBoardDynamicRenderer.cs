/*
 * Rewrites every stylus point batch in place on down, move and up, before the base renderer sees
 * it. Each batch goes through TransformFromBoard and then through that matrix's inverse. Each pass
 * stores the points back into the collection and can flatten pressure. The writing mode assigns
 * TransformFromBoard whenever the board's content scale or offset changes.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    public class HardPenBoardDynamicRenderer : DynamicRenderer
    {
        public HardPenBoardDynamicRenderer(InkCanvas inkCanvas) : base(inkCanvas)
        {
        }

        /// <summary>
        /// Starts as the default Matrix, which in WPF is identity, until
        /// HardPenBoardWritingMode.UpdateBoardMatrix assigns it.
        /// </summary>
        public Matrix TransformFromBoard { get; set; }

        protected override void OnDown(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
            // The points are rewritten first, so the base renderer works on the adjusted
            // collection.
            base.OnDown(stylusPointCollectionInfo);
        }
        protected override void OnMove(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
            base.OnMove(stylusPointCollectionInfo);
        }
        protected override void OnUp(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
            base.OnUp(stylusPointCollectionInfo);
        }

        private void CollectPoints(StylusPointCollection stylusPlugInCollection)
        {
            var points = stylusPlugInCollection;
            TransformPoints(points, TransformFromBoard);
            
            // Matrix is a value type, so Invert changes only this copy and TransformFromBoard
            // stays as it was. WPF's Invert throws if the matrix has no inverse.
            var backMatrix = TransformFromBoard;
            backMatrix.Invert();
            var drawingPoints = points;
            TransformPoints(drawingPoints, backMatrix);
        }

        private void TransformPoints(StylusPointCollection points, Matrix matrix)
        {
            for (var i = 0; i < points.Count; i++) {
                var point = points[i];
                var transformedPoint = point.ToPoint();
                transformedPoint = matrix.Transform(transformedPoint);
                point.X = transformedPoint.X;
                point.Y = transformedPoint.Y;

                // With pressure ignored, every point gets the same fixed factor, so pressure no
                // longer changes the stroke width.
                if (InkBoardSettings.IgnorePressure) {
                    point.PressureFactor = 0.5f;
                }
                
                // StylusPoint is a struct, so the edited copy must be stored back at index i or
                // the change is lost.
                points[i] = point;
            }
        }
    }
}
