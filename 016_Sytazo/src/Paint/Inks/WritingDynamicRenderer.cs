/*
 * Turns raw stylus input into one stroke at a time and reports each stage to a WritingMode. A
 * down, or a move after a tolerance window, starts writing. Moves feed points through the mode's
 * filter and on to the base renderer, and an up completes the stroke. Per-device timestamps drop
 * input that was already handled. A session flag stops strokes once the platform reports an
 * unverified target, and a per-device flag keeps moves from restarting a canceled start.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;

namespace Sytazo.Paint.Inks
{
    internal class WritingDynamicRenderer : System.Windows.Input.StylusPlugIns.DynamicRenderer
    {
        /// <summary>
        /// True when the last down came from device id 0; it lets OnDraw skip one draw for the
        /// mouse when the mode asks for it.
        /// </summary>
        private bool _isMouseDown;

        private readonly WritingMode _writingMode;
        /// <summary>
        /// Highest timestamp handled for each device id; it is never lowered, and it is guarded by
        /// locking the dictionary itself.
        /// </summary>
        private readonly Dictionary<int, int> _lastProcessedTimestamps = new Dictionary<int, int>();
        /// <summary>
        /// Cleared by the first unverified down or move callback. While it is false no stroke
        /// starts or continues, until the next up callback or Reset sets it back.
        /// </summary>
        private bool _isValidSession = true;
        /// <summary>
        /// Set for a device whose start was canceled. Until a down from that device clears it,
        /// moves from the device cannot start writing.
        /// </summary>
        private readonly Dictionary<int, bool> _isWaitingForDownToActivate = new Dictionary<int, bool>();

        public WritingDynamicRenderer(WritingMode writingMode)
        {
            this._writingMode = writingMode;
        }

        /// <summary>
        /// Drops the current stroke and revalidates the session; timestamps and waiting flags are
        /// kept.
        /// </summary>
        public void Reset()
        {
            WritingContext = null;
            _isValidSession = true;
        }

        public WritingContext WritingContext { get; private set; }

        internal Matrix TransformFromBoard { get; set; }

        protected override void OnStylusDown(RawStylusInput rawStylusInput)
        {
            // Compared against the last timestamp of every device, so input that is not newer than
            // the newest handled input from any device is ignored.
            if (HasAlreadySeen(rawStylusInput.Timestamp))
            {
                return;
            }

            _isMouseDown = rawStylusInput.StylusDeviceId == 0;  // 0 是鼠标

            // 存在其他笔在写，跳过。
            if (WritingContext != null && WritingContext.DeviceId != rawStylusInput.StylusDeviceId)
            {
                return;
            }

            WritingContext writingContext = this._writingMode.GetWritingContext(rawStylusInput.StylusDeviceId, false);
            if (writingContext?.WritingDynamicRenderer == this)
            {
                // 如果新的 Down 来了，但是 WritingContext 的状态还停留在上一个笔迹，表明上一个笔迹的 Up 被吞了
                // 强制重置当前的状态
                Reset();
                writingContext = null;
            }

            if (writingContext != null && writingContext.WritingDynamicRenderer != this)
            {
                return;
            }

            // Writing starts only when neither the mode nor this renderer holds a stroke. The
            // timestamp is recorded first so that a later move with the same timestamp is dropped,
            // and the waiting flag is cleared because this is a real down.
            if (writingContext == null && WritingContext == null)
            {
                // 当前写入中只有当前渲染器可以收到事件
                if (_isValidSession)
                {
                    UpdateLastSeenTimestamp(rawStylusInput);
                    SetIsWaitingForDownToActivate(rawStylusInput.StylusDeviceId, false);
                    StartWriting(rawStylusInput);
                }
            }
        }

        protected override void OnStylusMove(RawStylusInput rawStylusInput)
        {
            if (HasAlreadySeen(rawStylusInput.Timestamp))
            {
                return;
            }

            // 存在其他笔在写，跳过。
            if (WritingContext != null && WritingContext.DeviceId != rawStylusInput.StylusDeviceId)
            {
                return;
            }

            WritingContext writingContext = this._writingMode.GetWritingContext(rawStylusInput.StylusDeviceId, false);
            if (writingContext != null && writingContext.WritingDynamicRenderer != this)
            {
                return;
            }

            if (writingContext == null && WritingContext == null && _isValidSession)
            {
                // Held across the check and StartWriting so the device's timestamp cannot change
                // between them; the nested lock in HasAlreadySeenStrict takes the same monitor
                // again, which is allowed.
                lock (_lastProcessedTimestamps)
                {
                    // 提供一定容错区间
                    int timestamp = rawStylusInput.Timestamp - 1000;
                    // A move starts writing only if the device's last handled input is more than
                    // 1000 older. With a last timestamp of 5000, a move at 5800 gives 4800, counts
                    // as seen and starts nothing; a move at 6200 gives 5200 and may start.
                    if (HasAlreadySeenStrict(timestamp, rawStylusInput.StylusDeviceId))
                    {
                        return;
                    }
                    if (!IsWaitingForDownToActivate(rawStylusInput.StylusDeviceId) && this.Enabled)
                    {
                        StartWriting(rawStylusInput);
                    }
                }
            }
            else if (writingContext?.WritingDynamicRenderer == this && _isValidSession)
            {
                writingContext.LatestStylusInput = rawStylusInput;
                writingContext.LatestTimestamp = rawStylusInput.Timestamp;

                CollectPoints(rawStylusInput, writingContext);
                base.OnStylusMove(rawStylusInput);
                UpdateLastSeenTimestamp(rawStylusInput);
                this._writingMode.OnWritingContinued(rawStylusInput, writingContext);
            }
        }

        protected override void OnStylusUp(RawStylusInput rawStylusInput)
        {
            // Recorded before any check, so the up's timestamp counts even when the up belongs to
            // another device's stroke.
            UpdateLastSeenTimestamp(rawStylusInput);

            // Another device holds the stroke, so the base renderer still gets the up but the
            // stroke is left alone.
            if (WritingContext != null && WritingContext.DeviceId != rawStylusInput.StylusDeviceId)
            {
                base.OnStylusUp(rawStylusInput);
                return;
            }

            WritingContext writingContext = this._writingMode.GetWritingContext(rawStylusInput.StylusDeviceId, false);
            if (writingContext?.WritingDynamicRenderer == this)
            {
                writingContext.LatestStylusInput = rawStylusInput;
                writingContext.LatestTimestamp = rawStylusInput.Timestamp;

                writingContext.IsDynamicUpTriggered = true;
                CollectPoints(rawStylusInput, writingContext);
                // The up callback is requested only when the session is invalid or the UI has not
                // taken the stroke; OnStylusUpProcessed then resets or cancels.
                if (!_isValidSession || !writingContext.IsProcessedByUI)
                    rawStylusInput.NotifyWhenProcessed(writingContext);

                this._writingMode.OnWritingCompleting(rawStylusInput, writingContext);
            }

            base.OnStylusUp(rawStylusInput);
        }

        protected override void OnStylusDownProcessed(object callbackData, bool targetVerified)
        {
            base.OnStylusDownProcessed(callbackData, targetVerified);

            // Down and move callbacks both treat an unverified target as a cancel; the callback
            // data is the device id passed in StartWriting.
            if (!targetVerified)
            {
                RaiseWritingCanceled(callbackData);
            }
        }

        protected override void OnStylusMoveProcessed(object callbackData, bool targetVerified)
        {
            base.OnStylusMoveProcessed(callbackData, targetVerified);

            if (!targetVerified)
            {
                RaiseWritingCanceled(callbackData);
            }
        }

        protected override void OnStylusUpProcessed(object callbackData, bool targetVerified)
        {
            base.OnStylusUpProcessed(callbackData, targetVerified);

            if (!(callbackData is WritingContext writingContext))
            {
                return;
            }

            if (!_isValidSession)
            {
                Reset();
                return;
            }

            // The UI never took the stroke, so it is discarded and the mode is told it was
            // canceled.
            if (!writingContext.IsProcessedByUI)
            {
                Reset();
                this._writingMode.OnWritingCanceled(writingContext.DeviceId);
            }
        }

        /// <summary>
        /// Fires at most once per session: only int device ids qualify, and the session flag is
        /// cleared before the mode is told.
        /// </summary>
        private void RaiseWritingCanceled(object callbackData)
        {
            if (callbackData is int deviceId && _isValidSession)
            {
                _isValidSession = false;
                this._writingMode.OnWritingCanceled(deviceId);
            }
        }

        /// <summary>
        /// Publishes the context before OnWritingStarting so handlers can see it. If a handler
        /// cancels, nothing is collected or drawn, and the device must go down again before moves
        /// can restart writing.
        /// </summary>
        private void StartWriting(RawStylusInput rawStylusInput)
        {
            var writingContext = new WritingContext(rawStylusInput, this);

            WritingContext = writingContext;

            writingContext.LatestStylusInput = rawStylusInput;
            writingContext.LatestTimestamp = rawStylusInput.Timestamp;

            this._writingMode.OnWritingStarting(rawStylusInput, writingContext);

            if (writingContext.IsCanceled)
            {
                WritingContext = null;
                this._writingMode.OnWritingCanceled(rawStylusInput.StylusDeviceId);
                SetIsWaitingForDownToActivate(rawStylusInput.StylusDeviceId, true);
                return;
            }

            // Requests a processed callback for this input with the device id as data;
            // RaiseWritingCanceled reads that id if the target is not verified.
            rawStylusInput.NotifyWhenProcessed(rawStylusInput.StylusDeviceId);

            CollectPoints(rawStylusInput, writingContext);

            base.OnStylusDown(rawStylusInput);

            this._writingMode.OnWritingStarted(rawStylusInput, writingContext);
        }

        private void UpdateLastSeenTimestamp(RawStylusInput rawStylusInput)
        {
            lock (_lastProcessedTimestamps)
            {
                if (!_lastProcessedTimestamps.TryGetValue(rawStylusInput.StylusDeviceId, out int timestamp) ||
                    timestamp < rawStylusInput.Timestamp)
                {
                    _lastProcessedTimestamps[rawStylusInput.StylusDeviceId] = rawStylusInput.Timestamp;
                }
            }
        }

        /// <summary>
        /// An empty dictionary gives false. Example: with device 1 at 300, input from device 2 at
        /// 250 is dropped.
        /// </summary>
        private bool HasAlreadySeen(int timestamp)
        {
            lock (_lastProcessedTimestamps)
            {
                return _lastProcessedTimestamps.Values.Any(x => x >= timestamp);
            }
        }

        /// <summary>
        /// Per-device variant; an id that was never seen counts as unseen.
        /// </summary>
        private bool HasAlreadySeenStrict(int timestamp, int id)
        {
            lock (_lastProcessedTimestamps)
            {
                if (!_lastProcessedTimestamps.ContainsKey(id))
                {
                    return false;
                }
                return _lastProcessedTimestamps[id] >= timestamp;
            }
        }

        /// <summary>
        /// The base drawing is not called here: the mode draws the stroke, and only while this
        /// renderer owns the current stroke.
        /// </summary>
        protected override void OnDraw(DrawingContext drawingContext, StylusPointCollection stylusPoints,
            Geometry geometry,
            Brush fillBrush)
        {
            if (_isMouseDown && this._writingMode.ShouldIgnoreOnce)
            {
                this._writingMode.ShouldIgnoreOnce = false;
                return;
            }

            if (WritingContext?.WritingDynamicRenderer == this)
                this._writingMode.OnDynamicRenderering(this.WritingContext, drawingContext, stylusPoints, geometry, fillBrush);
        }

        /// <summary>
        /// StylusPoint is a value type, so each transformed copy has to be written back to its
        /// slot.
        /// </summary>
        private void TransformPoints(StylusPointCollection points, Matrix matrix)
        {
            for (int i = 0; i < points.Count; i++)
            {
                var pt = points[i];
                var p = pt.ToPoint();
                p = matrix.Transform(p);
                pt.X = p.X;
                pt.Y = p.Y;
                points[i] = pt;
            }
        }

        /// <summary>
        /// Points are moved into board coordinates for the mode's filter. The filtered set is then
        /// mapped back and replaces the raw input's points, so later stages see only the kept
        /// points, while the context stores them in board coordinates. A null or empty filter
        /// result leaves the input untouched and collects nothing.
        /// </summary>
        private void CollectPoints(RawStylusInput rawStylusInput, WritingContext context)
        {
            var stylusPoints = rawStylusInput.GetStylusPoints();

            // 坐标系变换
            StylusPointCollection clonedPoints = stylusPoints.Clone();
            TransformPoints(clonedPoints, this.TransformFromBoard);

            StylusPointCollection filteredPoints = this._writingMode.FilterStylusPoints(clonedPoints, context);

            if (filteredPoints != null && filteredPoints.Any())
            {
                // 坐标系逆变换
                var invertMatrix = TransformFromBoard;
                // Matrix.Invert throws if TransformFromBoard is not invertible.
                invertMatrix.Invert();
                var invertPoints = filteredPoints.Clone();
                TransformPoints(invertPoints, invertMatrix);

                rawStylusInput.SetStylusPoints(invertPoints);
                context.CollectedStylusPoints.AddRange(filteredPoints);
            }
        }

        internal bool IsWaitingForDownToActivate(int deviceId)
        {
            lock (_isWaitingForDownToActivate)
            {
                if (!_isWaitingForDownToActivate.ContainsKey(deviceId))
                {
                    return false;
                }
                return _isWaitingForDownToActivate[deviceId];
            }
        }

        internal void SetIsWaitingForDownToActivate(int deviceId, bool value)
        {
            lock (_isWaitingForDownToActivate)
            {
                _isWaitingForDownToActivate[deviceId] = value;
            }
        }
    }
}
