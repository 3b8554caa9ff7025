/*
 * Holds a snapshot list of vertex points as alignment data. The attribute names the presenter type
 * that the engine's adorner creates to draw this data.
 */
using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    [AlignmentPresenter(typeof(Alignment3DPresenter))]
    class Alignment3DData : AlignmentData
    {
        public IEnumerable<Point> Vertexes { get; }
        public Alignment3DData(IEnumerable<Point> vertexes)
        {
            Vertexes = new List<Point>(vertexes);
        }
    }
}
