/*
 * Per-session state for ManipulationGestureMode, created on the first delta and dropped when the
 * session completes. It holds touch traces, the type decision, either element data or the board's
 * starting offset and scale, and a validity flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
  internal class ManipulationInfo
  {
    public bool HasDecidedManipulationType
    {
      get;
      set;
    }

    public bool HasScalingStarted
    {
      get;
      set;
    }

    /// <summary>
    /// Each manipulator id gets its own list on first sight. A timestamped position in board
    /// coordinates is appended on every delta, so traces grow for the whole session.
    /// </summary>
    public void RecordPoints(IEnumerable<IManipulator> manipulators, Board board)
    {
      foreach (var manipulator in manipulators)
      {
        if (!TracePoints.ContainsKey(manipulator.Id))
        {
          TracePoints.Add(manipulator.Id, new List<TouchPoint>());
        }
        TracePoints[manipulator.Id].Add(new TouchPoint(DateTime.Now, manipulator.GetPosition(board)));
      }
    }

    public SingleElementManipulationInfo ManipulationElementInfo
    {
      get;
      set;
    }

    public bool IsSingleElmentManipulation => (ManipulationElementInfo != null);

    public Vector OldOffset
    {
      get;
      set;
    }

    public Dictionary<int, List<TouchPoint>> TracePoints
    {
      get;
    } = new Dictionary<int, List<TouchPoint>>();

    /// <summary>
    /// Defaults to 1, in case no board decision recorded a real value.
    /// </summary>
    public double OldScale { get; set; } = 1;

    public bool IsValid { get; set; } = true;
  }
}
