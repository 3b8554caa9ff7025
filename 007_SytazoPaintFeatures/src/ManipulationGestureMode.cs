/*
 * Runs one touch gesture session, either moving or rotating or scaling a single element, or
 * panning and zooming the whole board. While it is switched on it listens to the render source's
 * ManipulationStarting and ManipulationDelta events. The first delta creates a ManipulationInfo
 * context, records the touch traces and decides once whether the gesture targets one element or
 * the board. Every later delta is routed to ManipulateElement or ManipulateSlide. When input
 * completes, a DispatcherTask is restarted, and any device move stops it. When the task runs, the
 * session is completed: an undo step is recorded, completion events are raised, and the context is
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Features
{
  public class ManipulationGestureMode : Mode, IModeSwitching
  {
    public ManipulationGestureMode()
        : base(new ModeSettings
        {
          IsTouchCursorVisible = false
        })
    {
      // The task finishes the session via OnCompleteManipulationSession; Restart and Stop in the
      // input handlers control when it fires.
      _completeSessionTask = new DispatcherTask(30, OnCompleteManipulationSession);
    }

    #region IModeSwitching Members

    /// <summary>
    /// Both switching directions set SuppressSourceModeUnselect.
    /// </summary>
    public void OnSwitchingFrom(ModeSwitchingArgs args)
    {
      args.SuppressSourceModeUnselect = true;
    }

    public void OnSwitchingTo(ModeSwitchingArgs args)
    {
      args.SuppressSourceModeUnselect = true;
    }

    #endregion

    protected override void OnSwitchOn()
    {
      var renderElement = Board.GetRenderSource(CurrentSlide);
      // ReadLocalValue returns UnsetValue when no local value exists. The field then stays null,
      // so switch-off clears the property instead of writing a value.
      var isManipulationEnabledValue = ((DependencyObject)renderElement).ReadLocalValue(UIElement.IsManipulationEnabledProperty);
      if (isManipulationEnabledValue != DependencyProperty.UnsetValue)
      {
        _oldIsManipulationEnabled = (bool)isManipulationEnabledValue;
      }

      renderElement.IsManipulationEnabled = true;
      renderElement.ManipulationStarting += OnManipulationStarting;
      renderElement.ManipulationDelta += OnManipulationDelta;
    }

    protected override void OnSwitchOff()
    {
      // Stopping the task first prevents it from firing after the handlers are detached.
      _completeSessionTask.Stop();
      var renderSource = Board.GetRenderSource(CurrentSlide);
      renderSource.ManipulationStarting -= OnManipulationStarting;
      renderSource.ManipulationDelta -= OnManipulationDelta;

      // We must recover to the old state
      if (_oldIsManipulationEnabled != null)
      {
        renderSource.IsManipulationEnabled = _oldIsManipulationEnabled.Value;
      }
      else
      {
        renderSource.ClearValue(UIElement.IsManipulationEnabledProperty);
      }

      // A session still open at switch-off is completed here, recording undo and raising the
      // routed event. ManipulationCompleted is not raised, because OnCompleteManipulationSession
      // is bypassed.
      if (IsManipulating)
      {
        CompleteManipulationSession();
      }
    }

    private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
    {
      // Once a session is running, single touch is always allowed, so a finger left after lifting
      // others keeps manipulating.
      if (IsManipulating)
      {
        e.IsSingleTouchEnabled = true;
      }
      else
      {
        e.IsSingleTouchEnabled = Settings.IsSingleTouchEnabled;
      }

      e.Mode = ManipulationModes.All;

      // Announces the gesture start on the slide, passing the current selection.
      var args = new ManipulateStartRoutedEventArgs(CurrentSlide, CurrentSlide.GetSelectedElements());
      ((UIElement)args.Slide).RaiseEvent(args);
    }

    private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
    {
      // A null context means no session yet, so the test is false and a new context is created.
      // Only a context invalidated in Mixed mode makes the remaining deltas of the session do
      // nothing.
      if (_context?.IsValid == false)
      {
        return;
      }

      var board = GetBoard();

      _context ??= new ManipulationInfo();
      _context.RecordPoints(e.Manipulators, board);

      // The type is decided on the first delta only, from where the touch points are at that
      // moment.
      if (!_context.HasDecidedManipulationType)
      {
        DecideManipulationType(board, e.Manipulators);
      }

      if (_context.IsSingleElmentManipulation)
      {
        ManipulateElement(e, board);
      }
      else
      {
        ManipulateSlide(e, board);
      }
    }

    protected override void OnInputCompleted(ModeInputEventArgs e)
    {
      if (IsManipulating)
      {
        // Completion is only scheduled when a session exists. The end event is raised on every
        // input completion with an empty element list.
        _completeSessionTask.Restart();
      }

      var args = new ManipulateEndRoutedEventArgs(CurrentSlide, new Element[0]);
      // 只输出手势层面信息
      args.CurrentBehavior = args.PrimaryBehavior;
      ((UIElement)args.Slide).RaiseEvent(args);
    }

    protected override void OnDeviceMove(ModeInputEventArgs e)
    {
      // Stop the complete-session-task
      _completeSessionTask.Stop();
    }

    private void ManipulateElement(ManipulationDeltaEventArgs e, Board board)
    {
      var context = _context.ManipulationElementInfo;

      var transform = context.PermittedTransforms;

      // transform or scale
      var canScale = transform.HasFlag(PermittedTransforms.Size) || transform.HasFlag(PermittedTransforms.SizeHeight);

      // rotate
      var canRotate = transform.HasFlag(PermittedTransforms.Rotating) || transform.HasFlag(PermittedTransforms.RotatingIsotropically);

      // Rotation latches: once the cumulative rotation passes the threshold it stays enabled, even
      // if the angle later drops back.
      if (!context.HasRotatingStarted)
      {
        context.HasRotatingStarted = SelectionRotateTransformer.IsRotationBigEnough(e.CumulativeManipulation.Rotation);
      }
      if (!context.HasRotatingStarted)
      {
        canRotate = false;
      }

      // Translation always passes through. Blocked transforms are neutralised as zero rotation,
      // unit scale and zero expansion.
      ManipulationDelta delta = new ManipulationDelta(e.DeltaManipulation.Translation,
                                canRotate ? e.DeltaManipulation.Rotation : 0.0,
                                canScale ? e.DeltaManipulation.Scale : new Vector(1, 1),
                                canScale ? e.DeltaManipulation.Expansion : new Vector(0, 0));

      var element = context.Element;

      Transform(board, element, delta, e.ManipulationOrigin);
    }

    private void ManipulateSlide(ManipulationDeltaEventArgs e, Board board)
    {
      // Dividing the scale vector's length by √2 gives the uniform factor: (1.1, 1.1) has length
      // 1.556, which yields 1.1.
      var scale = e.DeltaManipulation.Scale.Length / Math.Sqrt(2);

      // Test if initiate "ManipulationBehaviors.Scaling" by current "Scaling".
      if (Settings.IsScalingEnabled && !_context.HasScalingStarted)
      {
        // Velocities are normalised the same way as the scale before the trace points are tested.
        if (ScaleGestureTester.IsScaleGesture(_context.TracePoints, e.Manipulators.Count(), e.Velocities.ExpansionVelocity.Length / Math.Sqrt(2), e.Velocities.LinearVelocity.Length / Math.Sqrt(2)))
        {
          _context.HasScalingStarted = true;

          // On the delta that first detects scaling, the factor is squared, for example 1.1
          // becomes 1.21.
          scale *= scale;
        }
      }

      // Before scaling starts, or when it is disabled, the board only pans.
      if (!_context.HasScalingStarted)
      {
        scale = 1;
      }

      // Clamps and snaps the resulting absolute scale, then turns it back into a relative factor.
      scale = ScaleAligning(board, scale, Settings.MinScaleRatio, Settings.MaxScaleRatio, Settings.AutoScaleAliagningThreshold, Settings.AutoScaleAliagningPivots);

      var args = new ManipulatingRoutedEventArgs(board.CurrentSlide, Enumerable.Empty<Element>())
      {
        RoutedEvent = Transformer.TransformDeltaEvent
      };
      args.CurrentBehavior = args.PrimaryBehavior;

      // Snapshots before and after the transform let the event report the actual change, after
      // clamping.
      var oldOffset = board.ContentOffset;
      var oldScale = board.ContentScale;

      // This does the real transformation.
      Transform(board, scale, e.ManipulationOrigin, e.DeltaManipulation.Translation);

      args.BoardDeltaOffset = board.ContentOffset - oldOffset;
      args.BoardDeltaScale = board.ContentScale / oldScale;

      ((UIElement)args.Slide).RaiseEvent(args);
    }

    /// <summary>
    /// Marks the decision first, so it happens once per session whatever branch returns.
    /// </summary>
    private void DecideManipulationType(Board board, IEnumerable<IManipulator> manipulators)
    {
      _context.HasDecidedManipulationType = true;

      // Collects the distinct elements hit by the touch points; points that hit nothing are
      // dropped.
      if (Settings.ElementBehaviorOnManipulation != ElementBehaviorOnManipulation.SlideManipulation)
      {
        // If all manipulators' initial point are on the same one element, we treat it as element manipulation.
        var elements = manipulators
            .Select(x => x.GetPosition(board.CurrentSlide))
            .Select(p => ElementHitTester.HitElement(board.CurrentSlide, p, 0, ElementHitTestLevel.Body))
            .Where(x => x != null)
            .Distinct()
            .ToArray();

        // Exactly one element: ElementManipulation manipulates that element, and starts an undo
        // operation when undo is enabled. Zero or several elements fall through to board
        // manipulation.
        if (elements.Length == 1)
        {
          if (Settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.ElementManipulation)
          {
            var element = elements.Single();

            _context.ManipulationElementInfo = new SingleElementManipulationInfo
            {
              Element = element,
              PermittedTransforms = element.GetPermittedTransform(),
              OriginalRotation = element.Rotation
            };

            if (Settings.IsUndoRedoEnabled)
            {
              element.StartOperation();
            }
            return;
          }
          else if (Settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.Mixed)
          {
            // In Mixed mode, touching a single element invalidates the session, so later deltas
            // are ignored and no board undo step is recorded.
            _context.IsValid = false;
            return;
          }
        }
      }

      // These board values become the 'before' half of the undo operation.
      _context.OldOffset = board.ContentOffset;
      _context.OldScale = board.ContentScale;
    }

    /// <summary>
    /// Composes the current board transform with a scale about the gesture centre plus a pan, then
    /// reads the new offset from where the origin lands. For example, with scale 1 and offset
    /// (0,0), scale 2 at (100,100) and pan (5,0), the origin moves to (-95,-100), which becomes the
    /// new offset.
    /// </summary>
    private static void Transform(Board board, double scale, Point center, Vector offset)
    {
      var matrix = new Matrix();

      matrix.Scale(board.ContentScaleX, board.ContentScaleY);
      matrix.Translate(board.ContentOffset.X, board.ContentOffset.Y);

      matrix.ScaleAt(scale, scale, center.X, center.Y);
      matrix.Translate(offset.X, offset.Y);

      var rect = new Rect(new Point(0, 0), new Size(1, 1));
      rect.Transform(matrix);

      Vector delta = rect.TopLeft - new Point(0, 0);
      board.ContentOffset = delta;
      board.ContentScale *= scale;

      board.ContentScaleX *= scale;
      board.ContentScaleY *= scale;
    }

    /// <summary>
    /// Applies limits to the absolute scale, board scale × factor. With board scale 2 and factor
    /// 0.01 the result is 0.02; below a minimum of 0.05 it becomes 0.05, so the returned factor is
    /// 0.025. Pivots are only tried inside the range, and the first pivot within the threshold
    /// wins.
    /// </summary>
    private double ScaleAligning(Board board, double scale, double scaleMin, double scaleMax, double autoScaleAliagningThreshold, double[] autoScaleAliagningPivots)
    {
      var newScale = board.ContentScale * scale;

      if (newScale < scaleMin)
      {
        newScale = scaleMin;
      }
      else if (newScale > scaleMax)
      {
        newScale = scaleMax;
      }
      else
      {
        foreach (var p in autoScaleAliagningPivots)
        {
          if (Windows.Mathematics.Nearly.Equals(newScale, p, autoScaleAliagningThreshold))
          {
            newScale = p;
            break;
          }
        }
      }

      scale = newScale / board.ContentScale;

      return scale;
    }

    /// <summary>
    /// Builds a scale about the centre followed by the offset.
    /// </summary>
    public static Matrix GetTransformMatrix(Board board, double targetScale, Point center, Vector offset, double scaleMin, double scaleMax)
    {
      var scale = targetScale;

      var matrix = new Matrix();

      matrix.ScaleAt(scale, scale, center.X, center.Y);
      matrix.Translate(offset.X, offset.Y);

      return matrix;
    }

    #region Private Fields

    /// <summary>
    /// Non-null for exactly the span of a session; IsManipulating reads it.
    /// </summary>
    private ManipulationInfo _context;
    private readonly DispatcherTask _completeSessionTask;
    private bool? _oldIsManipulationEnabled;

    #endregion Private Fields

    #region Private Methods

    // Convert manipulation parameters to slide coordinate if necessary.
    private static void ConvertToSlideCoordinate(Board board, ref ManipulationDelta delta, ref Point center)
    {
      var startPoint = new Point(0, 0);
      var distancePoint = new Point(1, 0);

      // The distance between board points (0,0) and (1,0) after translation gives slide units per
      // board pixel.
      var lengthOfOnePixel = (board.TranslatePoint(startPoint, board.CurrentSlide) - board.TranslatePoint(distancePoint, board.CurrentSlide)).Length;

      center = board.TranslatePoint(center, board.CurrentSlide);

      // Only translation is rescaled; rotation, scale and expansion are unit-free and kept.
      delta = new ManipulationDelta(delta.Translation * lengthOfOnePixel, delta.Rotation, delta.Scale, delta.Expansion);
    }

    private static void Transform(Board board, Element element, ManipulationDelta delta, Point manipulationCenter)
    {
      ConvertToSlideCoordinate(board, ref delta, ref manipulationCenter);

      var bounds = element.Bounds;
      var rotating = element.Rotation;
      // Transforms the element's bounds and rotation, then writes both back to the element.
      Transformer.Transform(ref bounds, ref rotating, delta, manipulationCenter);
      element.Bounds = bounds;
      element.Rotation = rotating;
    }

    #endregion Private Methods

    #region Operation

    private void OnCompleteManipulationSession()
    {
      CompleteManipulationSession();
      RaiseManipulationCompleted();
    }

    private void RaiseManipulationCompleted()
    {
      ManipulationCompleted?.Invoke(this, EventArgs.Empty);
    }

    private void CompleteManipulationSession()
    {
      // Without a board it returns early, leaving the context in place.
      var board = GetBoard();
      if (board == null)
      {
        return;
      }

      // An element session always ends its operation. A board session records an undo step only if
      // it is still valid, so an invalidated Mixed session adds nothing.
      if (Settings.IsUndoRedoEnabled)
      {
        if (_context.IsSingleElmentManipulation)
        {
          _context.ManipulationElementInfo.Element.EndOperation();
        }
        else if (_context.IsValid)
        {
          IOperation op = new ManipulationGestureOperation(board, _context.OldScale, _context.OldOffset, board.ContentScale, board.ContentOffset);
          board.UndoRedoProvider.Insert(op);
        }
      }

      // Raised on the board and bubbles up from there; subscribers use the static Add/Remove
      // helpers.
      board.RaiseEvent(new RoutedEventArgs(ManipulationGestureCompletedEvent));

      // Clear the attached ManipulationInfo.
      _context = null;
    }

    #region ManipulationGestureCompletedEvent

    // Routed event declaration
    public static readonly RoutedEvent ManipulationGestureCompletedEvent = EventManager.RegisterRoutedEvent("ManipulationGestureCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ManipulationGestureMode));

    public event EventHandler ManipulationCompleted;

    /// <summary>
    /// Handlers are attached only to UIElements; any other DependencyObject is silently ignored.
    /// </summary>
    public static void AddManipulationGestureCompletedHandler(DependencyObject d, RoutedEventHandler handler)
    {
      if (d is UIElement element)
      {
        element.AddHandler(ManipulationGestureCompletedEvent, handler);
      }
    }

    public static void RemoveManipulationGestureCompletedHandler(DependencyObject d, RoutedEventHandler handler)
    {
      if (d is UIElement element)
      {
        element.RemoveHandler(ManipulationGestureCompletedEvent, handler);
      }
    }

    #endregion ManipulationGestureCompletedEvent

    #endregion Operation

    #region Properties

    public bool IsManipulating
    {
      get { return _context != null; }
    }

    public ManipulationGestureSettings Settings
    {
      // Looked up from the board on each access; this assumes the mode is attached to a board.
      get { return GetBoard().GetSettings<ManipulationGestureSettings>(); }
    }

    #endregion Properties
  }

}
