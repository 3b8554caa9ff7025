using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Features
{
  /// <summary>
  /// Gesture settings attached to the board. They are read when a gesture starts and during
  /// manipulation.
  /// </summary>
  public class ManipulationGestureSettings : BoardFilterSettings
  {
    public bool IsScalingEnabled { get; set; } = true;

    public double MaxScaleRatio { get; set; } = 50;

    /// <summary>
    /// Scale limits are absolute board scales, not per-gesture factors.
    /// </summary>
    public double MinScaleRatio { get; set; } = 0.05;

    /// <summary>
    /// Absolute scales to snap to. This defaults to empty, which means no snapping.
    /// </summary>
    public double[] AutoScaleAliagningPivots { get; set; } = new double[0];

    public bool IsUndoRedoEnabled { get; set; } = true;

    public Predicate<ActiveModeFilter> OnCanBeActivated { get; set; }

    /// <summary>
    /// Maximum distance from a pivot that still snaps. The default of 0 snaps only on a match under
    /// Nearly.Equals.
    /// </summary>
    public double AutoScaleAliagningThreshold
    {
      get;
      set;
    }

    /// <summary>
    /// When false a gesture needs at least two fingers, except while a session is already running.
    /// </summary>
    public bool IsSingleTouchEnabled { get; set; }

    public ElementBehaviorOnManipulation ElementBehaviorOnManipulation { get; set; }

    public bool IsSlideIndependentManipulation { get; set; }

    /// <summary>
    /// 移动操纵面板的默认偏移量. 只有在 IsSlideIndepentManipulation 为 true, 且未事先对该 Slide 设定过值的时候生效
    /// </summary>
    public Vector? DefaultOffset { get; set; }

    /// <summary>
    /// 改变操纵面板的动态默认比例. 只有在 IsSlideIndepentManipulation 为 true, 且未事先对该 Slide 设定过值的时候生效
    /// </summary>
    public double? DefaultScale { get; set; }

    /// <summary>
    /// 改变操纵面板的动态默认比例 X. 只有在 IsSlideIndepentManipulation 为 true, 且未事先对该 Slide 设定过值的时候生效
    /// </summary>
    public double? DefaultScaleX => DefaultScale;

    /// <summary>
    /// 改变操纵面板的动态默认比例 Y. 只有在 IsSlideIndepentManipulation 为 true, 且未事先对该 Slide 设定过值的时候生效
    /// </summary>
    public double? DefaultScaleY => DefaultScale;
  }
}
