/*
 * Callback contract for walking parsed path syntax. Every method except Complete receives a
 * CommandContext as a readonly in parameter. The single-letter methods also get the points, sizes,
 * angles or flags that their parameter names list. This contract has H, V, S and T and a context,
 * which IPathGeometryVisitor lacks.
 */
using System.Windows;

namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors
{
    /// <summary>
    /// 路径语法的访问者
    /// </summary>
    public interface IPathSyntaxVisitor
    {
        void Start(in CommandContext context);

        void F(in CommandContext context, bool isEvenOddOtherwiseNonzero);

        void M(in CommandContext context, Point startPoint);

        void L(in CommandContext context, Point endPoint);

        void H(in CommandContext context, double x);

        void V(in CommandContext context, double y);

        void C(in CommandContext context, Point controlPoint1, Point controlPoint2, Point endPoint);

        void Q(in CommandContext context, Point controlPoint, Point endPoint);

        void S(in CommandContext context, Point controlPoint2, Point endPoint);

        void T(in CommandContext context, Point endPoint);

        void A(in CommandContext context, Size size, double rotationAngle, bool isLargeArc, bool isClockwise, Point endPoint);

        void Z(in CommandContext context);

        void Complete();
    }
}
