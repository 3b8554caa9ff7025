/*
 * Routes every pointer contact to one of three sub-modes: an owned soft-pen mode, an owned eraser
 * mode, or a screen mode passed in by the caller. Contacts from the blackboard frame are touch
 * points with IDs at or above 256. They go to the eraser when the board's eraser-gesture check
 * accepts them, and to the pen otherwise. Other contacts go to the eraser or the screen mode. Down
 * records each pen or eraser contact ID in a set, Move and Up follow that set, and Up or
 * switch-off clears it. OnSwitchOn must run before any input arrives, because it loads the gesture
 * settings used on Down.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Inks.FourSidesInfraredBlackboard;

public class FourSidesInfraredBlackboardMixMode : Mode {
  /// <summary>
  /// IDs of contacts now owned by the eraser or pen sub-mode; any ID in neither set belongs to the
  /// screen mode.
  /// </summary>
  private readonly HashSet<int> _eraserIDs = new();
  private readonly HashSet<int> _penIDs = new();

  /// <summary>
  /// Defaults to disabling element interaction and hiding the touch cursor.
  /// </summary>
  public FourSidesInfraredBlackboardMixMode(Mode screenMode) : this(screenMode,
    new ModeSettings {
      IsElementInteractionEnabled = false,
      IsTouchCursorVisible = false
    }) {
  }

  public FourSidesInfraredBlackboardMixMode(Mode screenMode, ModeSettings modeSettings) : base(modeSettings) {
    // Field initializers run before this body, so _penMode and _eraserMode already exist when the
    // proxies wrap them.
    _penModeProxy = new ModeControllerOperationProxy(_penMode);
    _eraserModeProxy = new ModeControllerOperationProxy(_eraserMode);
    _screenMode = screenMode;
    _screenModeProxy = new ModeControllerOperationProxy(_screenMode);
    _isElementInteractionEnabled = modeSettings.IsElementInteractionEnabled;
  }

  protected override void OnDeviceDown(ModeInputEventArgs e) {
    if (e.Type == DeviceType.Touch && e.Id >= BlackboardTouchPointIDOffset) {
      // If no gesture delegate is set, the null-conditional yields null and `?? false` treats the
      // contact as a pen stroke.
      if (_eraserGestureSettings.OnIsEraserGestureByInputArgs?.Invoke(e, CurrentSlide) ?? false) {
        // The ID is added in finally, so a throwing RaiseDeviceDown still leaves the contact
        // routed to the eraser for its later Move and Up.
        DoWithFinally(() => _eraserMode.RaiseDeviceDown(e),
          finallyAction: () => {
            _eraserIDs.Add(e.Id);
          });
      } else {
        DoWithFinally(() => _penMode.RaiseDeviceDown(e),
          finallyAction: () => {
            _penIDs.Add(e.Id);
          });
      }
    } else {
      // Contacts that are not blackboard touches can still become eraser contacts; otherwise they
      // go to the screen mode untracked.
      if (_eraserGestureSettings.OnIsEraserGestureByInputArgs?.Invoke(e, CurrentSlide) ?? false) {
        DoWithFinally(() => _eraserMode.RaiseDeviceDown(e),
          finallyAction: () => {
            _eraserIDs.Add(e.Id);
          });
      } else {
        // No ID is stored here; Move and Up reach the screen mode because the ID is in neither
        // set.
        _screenMode.RaiseDeviceDown(e);
      }
    }


    base.OnDeviceDown(e);
  }

  protected override void OnDeviceMove(ModeInputEventArgs e) {
    // The eraser set is checked first, so an ID found in both sets goes to the eraser.
    if (_eraserIDs.Contains(e.Id)) {
      _eraserMode.RaiseDeviceMove(e);
    } else if (_penIDs.Contains(e.Id)) {
      _penMode.RaiseDeviceMove(e);
    } else {
      _screenMode.RaiseDeviceMove(e);
    }

    base.OnDeviceMove(e);
  }

  protected override void OnDeviceUp(ModeInputEventArgs e) {
    if (_eraserIDs.Contains(e.Id)) {
      // Removing in finally frees the ID even if the sub-mode throws, so a reused ID is routed
      // afresh on its next Down.
      DoWithFinally(() => _eraserMode.RaiseDeviceUp(e),
        finallyAction: () => {
          _eraserIDs.Remove(e.Id);
        });
    } else if (_penIDs.Contains(e.Id)) {
      DoWithFinally(() => _penMode.RaiseDeviceUp(e),
        finallyAction: () => {
          _penIDs.Remove(e.Id);
        });
    } else {
      _screenMode.RaiseDeviceUp(e);
    }

    base.OnDeviceUp(e);
  }

  protected override void OnSwitchOn() {
    base.OnSwitchOn();
    // Loaded here, so the gesture checks in OnDeviceDown depend on this mode having been switched
    // on first.
    _eraserGestureSettings = GetBoard().GetSettings<EraserGestureSettings>();
    // Each proxy gets the slide and hit-test controller before its sub-mode switches on.
    _penModeProxy.SetCurrentSlide(CurrentSlide);
    _penModeProxy.SetHitTestController(HitTestController);
    _penMode.SwitchOn();
    _eraserModeProxy.SetCurrentSlide(CurrentSlide);
    _eraserModeProxy.SetHitTestController(HitTestController);
    _eraserMode.SwitchOn();
    _screenModeProxy.SetCurrentSlide(CurrentSlide);
    _screenModeProxy.SetHitTestController(HitTestController);
    _screenMode.SwitchOn();
    // Applied after all three sub-modes switch on, so this mode's element-interaction choice is
    // the last one set on the controller.
    if (_isElementInteractionEnabled) {
      HitTestController.Restore();
    } else {
      HitTestController.Disable();
    }
  }

  protected override void OnSwitchOff() {
    base.OnSwitchOff();
    _penMode.SwitchOff();
    _eraserMode.SwitchOff();
    _screenMode.SwitchOff();
    // Drops the IDs of contacts still down, so stale IDs do not route input in the next session.
    _eraserIDs.Clear();
    _penIDs.Clear();
  }

  /// <summary>
  /// Runs finallyAction whether or not action throws; the exception still propagates.
  /// </summary>
  private void DoWithFinally(Action action, Action finallyAction) {
    try {
      action();
    } finally {
      finallyAction();
    }
  }

  #region 内部机制

  private readonly SoftPenMode _penMode = new();
  private readonly ModeControllerOperationProxy _penModeProxy;
  private readonly EraserMode _eraserMode = new();
  private readonly ModeControllerOperationProxy _eraserModeProxy;
  private readonly Mode _screenMode;
  private readonly ModeControllerOperationProxy _screenModeProxy;

  /// <summary>
  /// 四侧红外黑板的触控点ID偏移量。
  /// </summary>
  public const int BlackboardTouchPointIDOffset = 256;

  /// <summary>
  /// 板书模式的板擦手势设置
  /// </summary>
  private EraserGestureSettings _eraserGestureSettings = null!;

  /// <summary>
  /// Copied from the construction-time settings; OnSwitchOn uses it to restore or disable hit
  /// testing.
  /// </summary>
  private readonly bool _isElementInteractionEnabled;

  #endregion
}
