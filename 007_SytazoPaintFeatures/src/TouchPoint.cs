/*
 * Mutable sample of a touch position and its time, collected into traces that ScaleGestureTester
 * examines.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Features
{
    class TouchPoint
    {
        public TouchPoint(DateTime timestamp, Point position)
        {
            Timestamp = timestamp;
            Position = position;
        }
        public DateTime Timestamp { get; set; }
        public Point Position { get; set; }
    }
}
