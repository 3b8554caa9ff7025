/*
 * Immutable value describing one eraser contact: its id, position, size, rotation and two slide
 * scale factors. The Point, Size and Rect views are built on demand from the stored numbers.
 * Equality and hashing cover all eight values, so two instances are equal only when every field
 * matches.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    public readonly struct EraserTouchEventArgs: IEquatable<EraserTouchEventArgs>
    {
        public EraserTouchEventArgs(
            int id,
            double x, double y,
            double width, double height,
            double rotation,
            double scaleX, double scaleY)
        {
            this.Id = id;
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
            this.Rotation = rotation;
            this.SlideScaleX = scaleX;
            this.SlideScaleY = scaleY;
        }

        public int Id { get; }
        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }
        public double Rotation { get; }
        public double SlideScaleX { get; }
        public double SlideScaleY { get; }

        public Point Position => new Point(X, Y);

        public Size Size => new Size(Width, Height);

        public Rect Rect => new Rect(X, Y, Width, Height);

        /// <inheritdoc />
        public bool Equals(EraserTouchEventArgs other)
        {
            // Doubles are compared with Equals rather than ==, so two NaN values count as equal
            // here.
            return Id == other.Id
                   && X.Equals(other.X)
                   && Y.Equals(other.Y)
                   && Width.Equals(other.Width)
                   && Height.Equals(other.Height)
                   && Rotation.Equals(other.Rotation)
                   && SlideScaleX.Equals(other.SlideScaleX)
                   && SlideScaleY.Equals(other.SlideScaleY);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is EraserTouchEventArgs other && Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Each step multiplies the running hash by the prime 397 and then XORs in the next
            // field's hash. Because of this, the same values placed in different fields usually
            // give different hashes.
            return ((((((Id * 397 ^ X.GetHashCode()) * 397 ^ Y.GetHashCode()) * 397 ^ Width.GetHashCode()) * 397 ^
                      Height.GetHashCode()) * 397 ^ Rotation.GetHashCode()) * 397 ^ SlideScaleX.GetHashCode()) *
                   397
                   ^ SlideScaleY.GetHashCode();
        }
    }
}
