/*
 * Holds the state of one stroke while it is written. WritingDynamicRenderer creates it when
 * writing starts and hands it to the writing mode's callbacks. On every move and up, the renderer
 * refreshes the latest input and timestamp and appends the filtered points in board coordinates.
 * It sets IsDynamicUpTriggered on up and reads IsCanceled and IsProcessedByUI to decide whether
 * the stroke goes on or is canceled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    public class WritingContext
    {
        internal WritingContext(RawStylusInput rawStylusInput, WritingDynamicRenderer writingDynamicRenderer)
        {
            FirstTimestamp = rawStylusInput.Timestamp;
            LatestTimestamp = rawStylusInput.Timestamp;
            WritingDynamicRenderer = writingDynamicRenderer;
            DeviceId = rawStylusInput.StylusDeviceId;
            CollectedStylusPoints = new List<StylusPoint>();
            WritingStartTime = DateTime.Now;
        }

        public DateTime WritingStartTime { get; }

        public int FirstTimestamp { get; internal set; }

        public int LatestTimestamp { get; internal set; }

        public RawStylusInput LatestStylusInput { get; internal set; }

        [CanBeNull]
        public StylusDevice StylusDevice { get; internal set; }

        internal WritingDynamicRenderer WritingDynamicRenderer { get; }

        /// <summary>
        /// Null when no renderer is attached; otherwise it returns the renderer's current
        /// attributes, read on each access.
        /// </summary>
        public DrawingAttributes DrawingAttributes => this.WritingDynamicRenderer?.DrawingAttributes;

        internal int DeviceId { get; }

        public List<StylusPoint> CollectedStylusPoints { get; }

        internal bool IsDynamicUpTriggered { get; set; }

        public object Data { get; set; }

        /// <summary>
        /// Only sets a flag. In the renderer that flag is checked right after OnWritingStarting, so
        /// a later call does not stop a stroke that is already running.
        /// </summary>
        [Obsolete("此API极不稳定，请避免使用（张三除外）。此方法仅在WritingStarting时有效。")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Cancel()
        {
            IsCanceled = true;
        }

        internal bool IsCanceled { get; private set; }

        internal bool IsProcessedByUI { get; set; }
    }
}
