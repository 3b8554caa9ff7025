/*
 * A filter that, while switched on for a slide, turns on touch manipulation for the slide's render
 * source and decides for each gesture whether to hand it to a ManipulationGestureMode.
 * OnManipulationStarting sets up the WPF manipulation, and OnManipulationStarted activates the
 * target mode. Both handlers ignore gestures that touch a selection box, and both branch on the
 * same ElementBehaviorOnManipulation setting. When a mode it created reports completion, the
 * filter deactivates it and turns manipulation back on. With slide-independent manipulation, each
 * slide's own board offset and scale are loaded on switch-on and written back on switch-off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Features
{
  public class ManipulationGestureFilter: ActiveModeFilter, IAttachedSetting<ManipulationGestureSettings>
  {
    private Board _board;
    /// <summary>
    /// Holds the IsSlideIndependentManipulation value read at switch-on, so switch-off saves the
    /// slide state only if it was loaded; null while switched off.
    /// </summary>
    private bool? _isSlideIndependentManipulation;

    public ManipulationGestureFilter()
    {
      EnablingDurationFromInputStarting = TimeSpan.FromMilliseconds(100);
    }

    /// <summary>
    /// Reads and writes the shared settings object, so enabling the filter is stored in the
    /// settings rather than in this instance.
    /// </summary>
    public override bool IsEnabled
    {
      get { return Settings.IsEnabled; }
      set { Settings.IsEnabled = value; }
    }

    protected override void OnSwitchOn()
    {
      var renderElement = Board.GetRenderSource(CurrentSlide);
      renderElement.IsManipulationEnabled = true;
      renderElement.ManipulationStarting += OnManipulationStarting;
      renderElement.ManipulationStarted += OnManipulationStarted;

      OnCanBeActivated = Settings.OnCanBeActivated;

      // Throws if the current slide has no board, after the render source has already been hooked.
      var board = GetBoard() ?? throw new ArgumentException("此时的Filter的当前的Slide应该是在 Board 上");

      _board = board;
      _isSlideIndependentManipulation = Settings.IsSlideIndependentManipulation;

      if (_isSlideIndependentManipulation == true)
      {
        // 行为设定成页面独立操控, 根据页面独自属性初始化 offset 和 scale
        // 如果没有页面独自属性, 就直接使用设定好的默认值
        var slideManipulationInfo = SlideManipulationHelper.GetSlideManipulationInfo(CurrentSlide);

        // slideManipulationInfo 为 null 代表没有 Attached Property Base Value, 应采用默认值.
        if (slideManipulationInfo == null)
        {
          // Each default is applied independently, so with only DefaultScale set the board keeps
          // its current offset.
          if (Settings.DefaultOffset.HasValue)
          {
            board.ContentOffset = Settings.DefaultOffset.Value;
          }
          if (Settings.DefaultScale.HasValue)
          {
            board.ContentScale = Settings.DefaultScale.Value;
          }
        }
        else
        {
          // A stored per-slide value replaces both offset and scale, ignoring the defaults.
          board.ContentOffset = slideManipulationInfo.Offset;
          board.ContentScale = slideManipulationInfo.Scale;
        }
      }
    }

    protected override void OnSwitchOff()
    {
      var renderElement = Board.GetRenderSource(CurrentSlide);
      renderElement.IsManipulationEnabled = false;
      renderElement.ManipulationStarting -= OnManipulationStarting;
      renderElement.ManipulationStarted -= OnManipulationStarted;
      // Uses the board cached at switch-on rather than looking it up again.
      var board = _board;

      if (_isSlideIndependentManipulation == true)
      {
        // 行为设定成页面独立操控, 保存当前设定到页面独自属性中
        SlideManipulationHelper.SetSlideManipulationInfo(CurrentSlide, new SlideManipulationInfo(board.ContentOffset, board.ContentScale));
      }

      // Resetting to null makes the next switch-on read the setting afresh.
      _isSlideIndependentManipulation = null;
    }

    private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
    {
      // Touches that land on a selection box are left to the box; neither the manipulation mode
      // nor the single-touch flag is set for them.
      if (IsAnyTouchPointOnSelectionBox(e.Manipulators))
      {
        return;
      }

      e.Mode = ManipulationModes.All;

      var settings = Settings;

      if (settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.SlideManipulation)
      {
        e.IsSingleTouchEnabled = settings.IsSingleTouchEnabled;
        return;
      }

      // In Mixed mode, a gesture with any touch point on an element body returns here without
      // setting IsSingleTouchEnabled, so the event keeps its incoming value.
      if (settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.Mixed)
      {
        if (!IsAnyTouchPointOnElement(e.Manipulators))
        {
          // Set to slide behavior if no touch point on element
          e.IsSingleTouchEnabled = settings.IsSingleTouchEnabled;
          return;
        }
      }
      else if (settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.ElementManipulation)
      {
        // ElementManipulation configures the event exactly as SlideManipulation does;
        // ManipulationGestureMode chooses between element and slide later.
        e.IsSingleTouchEnabled = settings.IsSingleTouchEnabled;
      }
    }

    private void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
    {
      if (IsAnyTouchPointOnSelectionBox(e.Manipulators))
      {
        return;
      }

      // Uses the OnCanBeActivated predicate copied from the settings at switch-on.
      if (!CanBeActivated())
      {
        return;
      }

      var settings = Settings;

      if (settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.SlideManipulation)
      {
        ActivateTargetMode();
        return;
      }

      // Mirrors OnManipulationStarting: Mixed activates only when no touch point is on an element,
      // while the other two behaviours always activate.
      if (settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.Mixed)
      {
        if (!IsAnyTouchPointOnElement(e.Manipulators))
        {
          ActivateTargetMode();
          return;
        }
      }
      else if (settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.ElementManipulation)
      {
        ActivateTargetMode();
      }
    }

    /// <summary>
    /// Builds a new mode on each call and subscribes to its completion, so the filter learns when
    /// the gesture session ends.
    /// </summary>
    protected override Mode GetTargetMode()
    {
      var mode = new ManipulationGestureMode();
      mode.ManipulationCompleted += ModeOnManipulationCompleted;
      return mode;
    }

    /// <summary>
    /// Unsubscribing first means each mode instance triggers this at most once. Forcing
    /// IsManipulationEnabled back to true keeps later gestures reaching this filter's handlers.
    /// </summary>
    private void ModeOnManipulationCompleted(object sender, EventArgs eventArgs)
    {
      ((ManipulationGestureMode)sender).ManipulationCompleted -= ModeOnManipulationCompleted;
      DeactivateTargetMode();
      Board.GetRenderSource(CurrentSlide).IsManipulationEnabled = true;
    }

    private bool IsAnyTouchPointOnSlide(IEnumerable<IManipulator> manipulators)
    {
      return manipulators
          .Select(x => ElementHitTester.HitElement(CurrentSlide, x.GetPosition(CurrentSlide), 0, ElementHitTestLevel.Surface))
          .Any(x => x == null);
    }

    /// <summary>
    /// Hit-tests every touch point against element bodies with zero tolerance; one hit is enough.
    /// </summary>
    private bool IsAnyTouchPointOnElement(IEnumerable<IManipulator> manipulators)
    {
      return manipulators
          .Select(x => ElementHitTester.HitElement(CurrentSlide, x.GetPosition(CurrentSlide), 0, ElementHitTestLevel.Body))
          .Any(x => x != null);
    }

    /// <summary>
    /// Takes a snapshot of the slide's selection operators. With none, returns false without
    /// reading any touch positions. Otherwise it is true if any touch position lies inside any
    /// box's bounds.
    /// </summary>
    private bool IsAnyTouchPointOnSelectionBox(IEnumerable<IManipulator> manipulators)
    {
      var boxes = CurrentSlide.GetSelectionOperators().ToArray();

      if (!boxes.Any())
      {
        return false;
      }

      return manipulators
          .Select(x => x.GetPosition(CurrentSlide))
          .Any(p => boxes.Any(b => b.Bounds.Contains(p)));
    }

    /// <summary>
    /// Fetched from the base class on each access, so changes to the settings take effect at the
    /// next event.
    /// </summary>
    public ManipulationGestureSettings Settings
    {
      get { return GetSetting<ManipulationGestureSettings>(); }
    }
  }

}
