/*
 * Turns device down, move and up input into one live DynamicInk per device id, drawn on the
 * current slide's adorner layer, and hands finished strokes to AddInkIntoSlide, which subclasses
 * override to make them static. On up, a stroke older than MinDrawingTimeInMilliseconds, or any
 * stroke when DelayInserting is off, is committed at once. Shorter strokes are parked in
 * _inksToAddIntoSlide and committed by a dispatcher task once the remaining time has passed.
 * Switching the mode off removes all live inks and then settles the parked ones. Subclasses supply
 * CreateDynamicInk and may react through OnWritingStarted, OnWritingContinued and
 * OnWritingCompleted.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;
using Sytazo.Windows.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Documents;
using System.Windows.Input;

namespace Sytazo.Paint.Inks
{
    public abstract class PenMode : WritingPenMode, IPenMode
    {
        /// <summary>
        /// The default settings turn off element interaction and the touch cursor while writing.
        /// </summary>
        protected PenMode()
            : base(new ModeSettings {
                IsElementInteractionEnabled = false,
                IsTouchCursorVisible = false
            })
        {
        }

        protected PenMode(ModeSettings modeSettings)
            : base(modeSettings)
        {
        }

        /// <summary>
        /// When true, a stroke finished too soon after it was created is committed later instead of
        /// at once.
        /// </summary>
        public bool DelayInserting { get; set; } = true;

        public bool IsBezierInterpolationEnabled { get; set; }

        public bool IsTouchWritingEnabled { get; set; } = true;

        /// <summary>
        /// Inks already removed from _dynamicInks on up but not yet committed; both the delayed
        /// task and OnSwitchOff drain this list, and the Contains check in the task keeps an ink
        /// from being added twice.
        /// </summary>
        private readonly List<DynamicInk> _inksToAddIntoSlide = new List<DynamicInk>();

        /// <summary>
        /// Minimum age of a stroke before it is committed; e.g. a stroke whose up comes 120 ms
        /// after creation waits another 180 ms.
        /// </summary>
        public double MinDrawingTimeInMilliseconds { get; set; } = 300;

        /// <summary>
        /// Keyed by device or touch id so simultaneous contacts each draw their own ink.
        /// </summary>
        readonly Dictionary<int, DynamicInk> _dynamicInks = new Dictionary<int, DynamicInk>();

        protected abstract DynamicInk CreateDynamicInk();

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            if (e.Type == DeviceType.Touch && !this.IsTouchWritingEnabled)
            {
                return;
            }
            // AddDynamicInk uses Dictionary.Add, which throws on an existing key, so a leftover
            // ink with this id must be removed, visual included, first.
            if (GetDynamicInk(e.Id) != null)
            {
                //一次触摸的DOWN，MOVE，UP事件是绑定的，所以这里不应该执行
                //这里上一笔的UP可能处理完了，但是动墨可能还在，所以清理一次
                DeleteDynamicInk(e.Id);
            }
            DynamicInk dynamicInk = AddDynamicInk(e.Id);
            dynamicInk.AppendPoints(GetStylusPointsArray(e.GetStylusPoints()));
            OnWritingStarted(e, dynamicInk.InkId);
        }

        protected virtual void OnWritingStarted(ModeInputEventArgs e, string dynamicInkId) { }
        protected virtual void OnWritingContinued(ModeInputEventArgs e, string dynamicInkInkId) { }
        protected virtual void OnWritingCompleted(ModeInputEventArgs e, string dynamicInkInkId, Ink dynamicInkInk) { }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {


            if (e.Type == DeviceType.Touch && !this.IsTouchWritingEnabled)
            {
                return;
            }
            // A move with no live ink for its id starts a fresh ink so the points are still drawn.
            DynamicInk dynamicInk = GetDynamicInk(e.Id);
            if (dynamicInk == null)
            {
                // If null, someone else already erased this.
                dynamicInk = AddDynamicInk(e.Id);
            }
            dynamicInk.AppendPoints(GetStylusPointsArray(e.GetStylusPoints()));
            OnWritingContinued(e, dynamicInk.InkId);
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            if (e.Type == DeviceType.Touch && !this.IsTouchWritingEnabled)
            {
                return;
            }
            DynamicInk dynamicInk = GetDynamicInk(e.Id);
            // An up with no live ink, e.g. after touch writing was turned off mid-stroke, has
            // nothing to commit.
            if (dynamicInk == null)
            {
                return;
            }
            dynamicInk.AppendPoints(GetStylusPointsArray(e.GetStylusPoints()));
            var duration = (DateTime.Now - dynamicInk.CreatedTime).TotalMilliseconds;
            if (duration > this.MinDrawingTimeInMilliseconds || !DelayInserting)
            {
                DeleteDynamicInk(e.Id);
                AddInkIntoSlide(dynamicInk);
                OnWritingCompleted(e, dynamicInk.InkId, dynamicInk.Ink);
            }
            else
            {
                // The map entry is dropped but the visual kept (false), so the short stroke stays
                // on screen while waiting and a new down with the same id can start cleanly.
                DeleteDynamicInk(e.Id, false);
                _inksToAddIntoSlide.Add(dynamicInk);

                // Waits only the remainder; e.g. 300 − 120 = 180 ms.
                DispatcherTask.Start(MinDrawingTimeInMilliseconds - duration, () =>
                {
                    // With no slide left the ink is not committed here and stays in the list for
                    // OnSwitchOff.
                    if (CurrentSlide == null)
                    {
                        return;
                    }
                    // The false argument queues the visual removal on the layer's dispatcher
                    // instead of removing it at once.
                    DeleteDynamicInk(dynamicInk, false);

                    if (_inksToAddIntoSlide.Contains(dynamicInk))
                    {
                        _inksToAddIntoSlide.Remove(dynamicInk);
                        AddInkIntoSlide(dynamicInk);
                        OnWritingCompleted(e, dynamicInk.InkId, dynamicInk.Ink);
                    }
                });
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private StylusPoint[] GetStylusPointsArray(IEnumerable<StylusPoint> stylusPoints)
        {
            // ToArray gives a separate array, so the pressure writes below, which replace struct
            // copies, change only this array.
            StylusPoint[] points = stylusPoints.ToArray();
            if (InkBoardSettings.IgnorePressure)
            {
                for (int i = 0; i < points.Length; i++)
                {
                    points[i].PressureFactor = 0.5f;
                }
            }
            return points;
        }

        protected override void OnSwitchOn()
        {
            base.OnSwitchOn();
        }

        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();
            // Live inks are removed first; after that the list holds only parked inks.
            DeleteAllDynamicInks();
            //正常转静墨流程及时间不够时的强制转静墨流程都是移除动墨后强制转静墨
            //模式转换时自动转静墨流程订阅的信号会清除所有的动墨并转静墨
            //不会调用其转静墨流程
            //所以这里需要做额外处理
            foreach (var dynamicInk in _inksToAddIntoSlide)
            {
                // This overload removes only the visual, at once, and leaves the dictionary alone.
                DeleteDynamicInk(dynamicInk);
                // Only parked inks older than the threshold are committed here; younger ones are
                // not added before the list is cleared.
                if (!dynamicInk.CreatedTime.IsWithin(this.MinDrawingTimeInMilliseconds))
                {
                    AddInkIntoSlide(dynamicInk);
                }
            }
            // Clearing makes any pending delayed task fail its Contains check, so nothing is
            // committed twice.
            _inksToAddIntoSlide.Clear();
        }

        /// <summary>
        /// Settings are looked up on the current slide on every access.
        /// </summary>
        protected InkBoardSettings InkBoardSettings
            => Sytazo.Paint.Framework.Settings.BoardSettingExtensions.GetSettings<InkBoardSettings>(CurrentSlide);

        protected RecordWritingModeSettings RecordWritingModeSettings
            => Sytazo.Paint.Framework.Settings.BoardSettingExtensions.GetSettings<RecordWritingModeSettings>(CurrentSlide);

        /// <summary>
        /// Default does nothing, so a subclass must override it for strokes to reach the slide.
        /// </summary>
        protected internal virtual void AddInkIntoSlide(DynamicInk dynamicInk) { }

        /// <summary>
        /// The Bezier and stroke-detail flags are copied at creation, so later changes affect only
        /// new strokes; a duplicate deviceId makes Add throw.
        /// </summary>
        internal DynamicInk AddDynamicInk(int deviceId)
        {
            DynamicInk dynamicInk = CreateDynamicInk();
            dynamicInk.IsBezierInterpolationEnabled = this.IsBezierInterpolationEnabled;
            dynamicInk.NeedCollectStrokeDetails = this.RecordWritingModeSettings.NeedCollectStrokeDetails;
            _dynamicInks.Add(deviceId, dynamicInk);
            DynamicInkLayer?.Add(dynamicInk);
            return dynamicInk;
        }

        /// <summary>
        /// With deleteVisial true the indexer throws if the id is absent, so callers check with
        /// GetDynamicInk or iterate existing keys first.
        /// </summary>
        internal void DeleteDynamicInk(int deviceId, bool deleteVisial = true)
        {
            if (deleteVisial)
            {
                DynamicInkLayer?.Remove(_dynamicInks[deviceId]);
            }
            _dynamicInks.Remove(deviceId);
        }

        /// <summary>
        /// No-op when there is no current slide or no adorner layer.
        /// </summary>
        internal void DeleteDynamicInk(DynamicInk dynamicInk, bool immediately = true)
        {
            if (CurrentSlide == null) return;

            AdornerLayer inkLayer = DynamicInkLayer;
            if (inkLayer != null)
            {
                if (immediately)
                {
                    inkLayer.Remove(dynamicInk);
                }
                else
                {
                    // InvokeAsync defers the removal to a later pass of the layer's dispatcher.
                    inkLayer.Dispatcher.InvokeAsync(() =>
                    {
                        inkLayer.Remove(dynamicInk);
                    });
                }

            }
        }

        internal DynamicInk GetDynamicInk(int id)
        {
            return _dynamicInks.TryGetValue(id, out var dynamicInk) ? dynamicInk : null;
        }

        internal void DeleteAllDynamicInks()
        {
            // Keys are copied because DeleteDynamicInk changes the dictionary, which cannot be
            // modified while being enumerated.
            var ids = _dynamicInks.Keys.ToArray();
            foreach (var id in ids)
                DeleteDynamicInk(id);
        }

        internal DynamicInk[] GetAllDynamicInks()
        {
            return _dynamicInks.Values.ToArray();
        }
        
        protected void InsertAddingOperation(Element element)
        {
            // The add is recorded for undo only when the slide has an undo/redo provider.
            Board.GetUndoRedoProvider(CurrentSlide)?.Insert(new AddElementsOperation(CurrentSlide, element));
        }

        /// <summary>
        /// Null when there is no slide; AdornerLayer.GetAdornerLayer also returns null when no
        /// adorner layer is found above the slide.
        /// </summary>
        private AdornerLayer DynamicInkLayer
        {
            get
            {
                if (CurrentSlide == null)
                {
                    return null;
                }
                return AdornerLayer.GetAdornerLayer(CurrentSlide);
            }
        }
    }
}
