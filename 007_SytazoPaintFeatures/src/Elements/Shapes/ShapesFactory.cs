/*
 * Maps a ShapeType value to a new, preconfigured shape instance. Several enum values share one
 * class and differ only by property initializers, such as the mark on a rectangle, the bubble form
 * of a rounded rectangle, or the arrows and dash style of a line. Love, Cloud, Bomb and Thunder
 * have no class of their own and are built by ShapeFromStream from an application resource keyed
 * by the type. Any value not listed yields null, so callers must check the result before using it.
 */
using Sytazo.Paint.Features.Elements.Shapes.Utils;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    static class ShapesFactory
    {
        public static ShapeBase CreateShapeInstance(ShapeType shapeType)
        {
            switch (shapeType)
            {
                case ShapeType.Rectangle:
                    return new RectangleShape();
                // Uses the same class as Rectangle; only HasMark differs.
                case ShapeType.RectangleMark:
                    return new RectangleShape {HasMark = true};
                case ShapeType.RoundRectangle:
                    return new RoundRectangleShape();
                case ShapeType.Triangle:
                    return new TriangleShape();
                case ShapeType.RightTriangle:
                    return new RightTriangleShape();
                case ShapeType.Rhomboid:
                    return new Rhomboid();
                case ShapeType.CurveRhombus:
                    return new CurveRhombus();
                case ShapeType.Rhombus:
                    return new Rhombus();
                case ShapeType.Trapezoid:
                    return new Trapezoid();
                case ShapeType.ArrowEnd:
                    return new ArrowEndShape();
                case ShapeType.ArrowStartEnd:
                    return new ArrowStartEndShape();
                case ShapeType.ArrowSwallow:
                    return new ArrowSwallowShape();
                case ShapeType.CurveArrow:
                    return new CurveArrowShape();
                case ShapeType.CircleBubble:
                    return new CircleBubbleShape();
                // A rectangle bubble is a RoundRectangleShape with IsBubble set, not a separate
                // class, unlike CircleBubble and Bubble.
                case ShapeType.RectangleBubble:
                    return new RoundRectangleShape { IsBubble = true };
                case ShapeType.Star:
                    return new StarShape();
                case ShapeType.Circle:
                    return new CircleShape();
                case ShapeType.Fan:
                    return new FanShape();
                case ShapeType.Sun:
                    return new SunShape();
                case ShapeType.Moon:
                    return new MoonShape();
                // All four line variants are LineShape. The plain and dashed lines set only the
                // dash style, while the arrow variants add an end arrow, or both arrows, and keep
                // the arrow heads undashed through IsArrowDash.
                case ShapeType.Line:
                    return new LineShape { DashStyleType = DashStyleType.Solid };
                case ShapeType.LineArrowEnd:
                    return new LineShape { EndArrow = ArrowType.Arrow, DashStyleType = DashStyleType.Solid, IsArrowDash = false };
                case ShapeType.LineArrowStartEnd:
                    return new LineShape { EndArrow = ArrowType.Arrow, StartArrow = ArrowType.Arrow, DashStyleType = DashStyleType.Solid, IsArrowDash = false };
                case ShapeType.DashLine:
                    return new LineShape { DashStyleType = DashStyleType.Dash };
                case ShapeType.FreeLine:
                    return new FreeLineShape();
                case ShapeType.FreeShape:
                    return new FreeShape();
                case ShapeType.Polygon:
                    return new PolygonShape();
                case ShapeType.Brace:
                    return new Brace();
                case ShapeType.Bracket:
                    return new Bracket();
                case ShapeType.Flag:
                    return new FlagShape();
                // Besides ShapeFromStream, Fire and Medal are the only cases whose constructor
                // receives the shape type; the others are built with parameterless constructors.
                case ShapeType.Fire:
                    return new FireShape(shapeType);
                case ShapeType.SmilingFace:
                    return new SmilingFaceShape();
                case ShapeType.Medal:
                    return new MedalShape(shapeType);
                // These four types share one class. Construction fails when the application
                // resources hold no "Geometry." entry for the type, so adding a value to this
                // group needs a matching resource.
                case ShapeType.Love:
                case ShapeType.Cloud:
                case ShapeType.Bomb:
                case ShapeType.Thunder:
                    return new ShapeFromStream(shapeType);
                case ShapeType.Bubble:
                    return new BubbleShape();
                case ShapeType.Scroll:
                    return new ScrollShape();
                case ShapeType.Banner:
                    return new BannerShape();
                case ShapeType.RotationArrow:
                    return new RotationArrowShape();
                // Because this returns null instead of throwing, an unmapped type only shows up
                // where the caller uses the result.
                default:
                    return null;
            }
        }
    }
}
