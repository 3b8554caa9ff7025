/*
 * Builds ink strokes point by point and keeps each unfinished stroke under a string id, so several
 * strokes can be in progress at once. Start makes a one-point hard-pen stroke and stores it,
 * AppendPoint extends the stored stroke, and Complete, TryComplete or CompleteAll take strokes out
 * and return them. The overloads without an id all share one fixed id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Settings;

namespace Sytazo.Norvavan.PhotoShows;

internal class InkGenerator
{
    private const string MouseId = "PM";

    /// <summary>
    /// Keys are compared ordinally, so ids that differ only in case are separate strokes.
    /// </summary>
    private readonly Dictionary<string, Ink> _inks = new Dictionary<string, Ink>(StringComparer.Ordinal);

    public bool IsEmpty => this._inks.Count == 0;

    public Ink Start(double x, double y, InkBoardSettings settings)
    {
        return this.Start(MouseId, x, y, settings);
    }

    public Ink AppendPoint(double x, double y)
    {
        return this.AppendPoint(MouseId, x, y);
    }

    public Ink Complete()
    {
        return this.Complete(MouseId);
    }

    public bool TryComplete(out Ink ink)
    {
        return this.TryComplete(MouseId, out ink);
    }

    public Ink Start(string id, double x, double y, InkBoardSettings settings)
    {
        var stringPoints = new StylusPointCollection { new StylusPoint(x, y) };

        var stroke = new HardPenStroke(stringPoints, settings);
        var ink = new Ink(stroke);
        ((IIdDefinition)ink).SetId(id);

        // Assigning by indexer means that starting again with a live id replaces the earlier
        // stroke, and the generator stops tracking it.
        _inks[id] = ink;
        return ink;
    }

    public Ink AppendPoint(string id, double x, double y)
    {
        if (!_inks.TryGetValue(id, out var ink))
        {
            // An unknown or already completed id returns null instead of throwing.
            return null;
        }
        
        ink.InnerStroke.StylusPoints.Add(new StylusPoint(x, y));
        return ink;
    }

    public Ink Complete(string id)
    {
        if (this._inks.TryGetValue(id, out var ink))
        {
            this._inks.Remove(id);
        }

        return ink;
    }

    public bool TryComplete(string id, out Ink ink)
    {
        if (this._inks.TryGetValue(id, out ink))
        {
            this._inks.Remove(id);
            return true;
        }

        return false;
    }

    internal IEnumerable<Ink> CompleteAll()
    {
        // Copied to an array before Clear so the returned sequence is not emptied along with the
        // dictionary.
        var inks = this._inks.Values.ToArray();
        this._inks.Clear();

        return inks;
    }
}
