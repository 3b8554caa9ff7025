/*
 * Internal stroke description made of a step length, a step count and drawing actions that each
 * take a DrawingContext and a Point.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    internal interface IRoadStroke
    {
        double StepLength { get; }

        int StepAmount { get; }

        IList<Action<DrawingContext, Point>> DrawActions { get; }
    }
}
