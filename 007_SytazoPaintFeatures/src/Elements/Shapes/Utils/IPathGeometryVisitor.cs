/*
 * Callback contract for visiting path geometry. Unlike IPathSyntaxVisitor, it passes no
 * CommandContext and has no H, V, S or T methods; the remaining calls carry only the values their
 * parameters name.
 */
using System.Windows;

namespace Sytazo.Paint.Features.Elements.Shapes.Utils
{
    /// <summary>
    /// 路径几何的访问者
    /// </summary>
    public interface IPathGeometryVisitor
    {
        void Start();

        void F(bool isEvenOddOtherwiseNonzero);

        void M(Point startPoint);

        void L(Point endPoint);

        void C(Point controlPoint1, Point controlPoint2, Point endPoint);

        void Q(Point controlPoint, Point endPoint);

        void A(Size size, double rotationAngle, bool isLargeArc, bool isClockwise, Point endPoint);

        void Z();

        void Complete();
    }
}
