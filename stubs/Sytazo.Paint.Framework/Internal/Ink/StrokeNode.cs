// Stand-in for Sytazo.Internal.Ink.StrokeNode (the maker's copy of WPF's internal ink geometry): a
// node is the tip at one point, joined to the previous node by a quadrangle.
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Internal.Ink
{
    public struct StrokeNode
    {
        private readonly StrokeNodeOperations? _operations;
        private readonly StrokeNodeData _thisNode;
        private readonly StrokeNodeData _lastNode;

        public StrokeNode(StrokeNodeOperations operations, int index, StrokeNodeData nodeData, StrokeNodeData lastNodeData, bool isLastNode)
        {
            _operations = operations;
            Index = index;
            _thisNode = nodeData;
            _lastNode = lastNodeData;
        }

        public bool IsValid => _operations != null;

        public int Index { get; }

        public bool IsEllipse => _operations?.IsEllipse ?? false;

        public Point Position => _thisNode.Position;

        public float PressureFactor => _thisNode.PressureFactor;

        private Rect NodeRect(StrokeNodeData data) => _operations == null
            ? Rect.Empty
            : new Rect(data.Position.X - _operations.Size.Width * data.PressureFactor / 2, data.Position.Y - _operations.Size.Height * data.PressureFactor / 2,
                _operations.Size.Width * data.PressureFactor, _operations.Size.Height * data.PressureFactor);

        public Rect GetBounds()
        {
            var bounds = NodeRect(_thisNode);
            if (!_lastNode.IsEmpty)
            {
                bounds.Union(NodeRect(_lastNode));
            }

            return bounds;
        }

        public Quad GetConnectingQuad()
        {
            if (_lastNode.IsEmpty || !IsValid)
            {
                return Quad.Empty;
            }

            var (a, b) = Sides(_lastNode);
            var (c, d) = Sides(_thisNode);
            return new Quad(a, b, d, c);
        }

        /// <summary>
        /// The corners of the node's bounds, clockwise.
        /// </summary>
        public void GetContourPoints(List<Point> pointBuffer)
        {
            var rect = NodeRect(_thisNode);
            if (rect.IsEmpty)
            {
                return;
            }

            pointBuffer.Add(rect.TopLeft);
            pointBuffer.Add(rect.TopRight);
            pointBuffer.Add(rect.BottomRight);
            pointBuffer.Add(rect.BottomLeft);
        }

        public void GetPointsAtStartOfSegment(List<Point> abPoints, List<Point> dcPoints)
        {
            var (left, right) = Sides(_lastNode.IsEmpty ? _thisNode : _lastNode);
            abPoints.Add(left);
            dcPoints.Add(right);
        }

        public void GetPointsAtEndOfSegment(List<Point> abPoints, List<Point> dcPoints)
        {
            var (left, right) = Sides(_thisNode);
            abPoints.Add(left);
            dcPoints.Add(right);
        }

        public void GetPointsAtMiddleSegment(StrokeNode previous, double angleBetweenNodes, List<Point> abPoints, List<Point> dcPoints, out bool missingIntersection)
        {
            var (left, right) = Sides(_lastNode.IsEmpty ? _thisNode : _lastNode);
            abPoints.Add(left);
            dcPoints.Add(right);
            missingIntersection = false;
        }

        /// <summary>
        /// The two points of the node across the direction of travel.
        /// </summary>
        private (Point Left, Point Right) Sides(StrokeNodeData data)
        {
            var direction = _lastNode.IsEmpty ? new Vector(1, 0) : _thisNode.Position - _lastNode.Position;
            if (direction.Length == 0)
            {
                direction = new Vector(1, 0);
            }

            direction.Normalize();
            var half = (_operations?.Size.Width ?? 0) * data.PressureFactor / 2;
            var normal = new Vector(-direction.Y, direction.X) * half;
            return (data.Position + normal, data.Position - normal);
        }
    }
}
