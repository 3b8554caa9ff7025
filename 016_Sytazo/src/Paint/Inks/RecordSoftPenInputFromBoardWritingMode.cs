/*
 * Adds optional stroke-detail recording to the soft-pen board mode. A WritingInkRecorder shared
 * with a nested renderer is filled with per-device point details on down, move and up, and AsInk
 * pops those details by device id onto the finished stroke. Whether recording runs follows
 * RecordWritingModeSettings from the current slide, read at switch-on and watched until
 * switch-off. The NeedCollectStrokeDetails setter installs the recording renderer on demand and
 * writes the value back to the settings.
 */
using System.ComponentModel;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;

// ReSharper disable once CheckNamespace
namespace Sytazo.Paint.Inks
{
    /// <summary>
    ///     启用电磁输入板的笔迹模式(笔迹录制)
    /// </summary>
    public class RecordSoftPenInputFromBoardWritingMode : SoftPenInputFromBoardWritingMode
    {
        private bool _needCollectStrokeDetails;
        private RecordSoftPenInputFromBoardDynamicRenderer _recordSoftPenDynamicRenderer;
        private RecordWritingModeSettings _recordSoftPenWritingModeSettings;

        /// <summary>
        /// One instance is shared: the nested renderer writes into it, and AsInk pops from it.
        /// </summary>
        private WritingInkRecorder WritingInkRecorder { get; } = new();

        private bool NeedCollectStrokeDetails
        {
            get => _needCollectStrokeDetails;
            set
            {
                // An equal value returns early. The field is assigned before the settings
                // write-back, so a PropertyChanged raised by that write comes back here and stops.
                if (value == _needCollectStrokeDetails)
                {
                    return;
                }

                // Once a recording renderer exists it stays on the canvas; turning the flag off
                // only stops collection inside it.
                if (_recordSoftPenDynamicRenderer != null)
                {
                    _recordSoftPenDynamicRenderer.NeedCollectStrokeDetails = value;
                }
                else
                {
                    // Turning on with no recording renderer swaps one in and stops the old
                    // renderer first. Turning off without one, or before the canvas exists, only
                    // stores the value, and GetDynamicRenderer picks it up when the canvas is
                    // built.
                    if (value && InkCanvas != null)
                    {
                        _recordSoftPenDynamicRenderer =
                            new RecordSoftPenInputFromBoardDynamicRenderer(InkCanvas, WritingInkRecorder)
                            {
                                NeedCollectStrokeDetails = true
                            };
                        InkCanvas.DynamicRenderer?.Stop();
                        InkCanvas.DynamicRenderer = _recordSoftPenDynamicRenderer;
                    }
                }

                _needCollectStrokeDetails = value;
                if (_recordSoftPenWritingModeSettings != null)
                {
                    _recordSoftPenWritingModeSettings.NeedCollectStrokeDetails = value;
                }
            }
        }

        public RecordSoftPenInputFromBoardWritingMode()
        {
        }

        private void RecordSoftPenWritingModeSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NeedCollectStrokeDetails = _recordSoftPenWritingModeSettings.NeedCollectStrokeDetails;
        }

        #region Override Methods

        protected override void OnSwitchOn()
        {
            // Settings are read before base.OnSwitchOn. On the first switch-on the canvas is still
            // null, so the setter only stores the flag, and the base's call to GetDynamicRenderer
            // builds the matching renderer.
            _recordSoftPenWritingModeSettings = CurrentSlide.GetSettings<RecordWritingModeSettings>();
            NeedCollectStrokeDetails = _recordSoftPenWritingModeSettings.NeedCollectStrokeDetails;
            _recordSoftPenWritingModeSettings.PropertyChanged += RecordSoftPenWritingModeSettings_PropertyChanged;
            base.OnSwitchOn();
        }

        protected override void OnSwitchOff()
        {
            _recordSoftPenWritingModeSettings.PropertyChanged -= RecordSoftPenWritingModeSettings_PropertyChanged;
            base.OnSwitchOff();
        }

        /// <summary>
        /// Details are attached only while recording is on and the stroke derives from StrokeBase;
        /// a null ink from the base passes through unchanged.
        /// </summary>
        protected override Ink AsInk(InkSynchronizer.StrokeSynchronizer synchronizer)
        {
            var ink = base.AsInk(synchronizer);
            if (NeedCollectStrokeDetails)
            {
                if (ink?.InnerStroke is StrokeBase stroke)
                {
                    stroke.StrokePointDetailsList = WritingInkRecorder.PopStrokePointDetails(synchronizer.StylusDeviceId);
                }
            }

            return ink;
        }

        protected override HardPenInputFromBoardDynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
        {
            // The cast lets both renderer types go through one variable; it is null until a
            // recording renderer has been made.
            var handWritingRenderer = (HardPenInputFromBoardDynamicRenderer) _recordSoftPenDynamicRenderer;
            if (handWritingRenderer is null)
            {
                if (NeedCollectStrokeDetails)
                {
                    _recordSoftPenDynamicRenderer =
                        new RecordSoftPenInputFromBoardDynamicRenderer(inkCanvas, WritingInkRecorder)
                        {
                            NeedCollectStrokeDetails = true
                        };
                    handWritingRenderer = _recordSoftPenDynamicRenderer;
                }
                else
                {
                    handWritingRenderer = new SoftPenInputFromBoardDynamicRenderer(inkCanvas);
                }
            }
            else
            {
                // A reused recording renderer is given the current flag.
                _recordSoftPenDynamicRenderer.NeedCollectStrokeDetails = NeedCollectStrokeDetails;
            }

            return handWritingRenderer;
        }

        #endregion

        #region Nested type: RecordSoftPenInputFromBoardDynamicRenderer

        private class RecordSoftPenInputFromBoardDynamicRenderer : SoftPenInputFromBoardDynamicRenderer
        {

            public RecordSoftPenInputFromBoardDynamicRenderer(InkCanvas inkCanvas, WritingInkRecorder writingInkRecorder)
                : base(inkCanvas)
            {
                WritingInkRecorder = writingInkRecorder;
            }

            public bool NeedCollectStrokeDetails { get; set; }

            private WritingInkRecorder WritingInkRecorder { get; }

            /// <summary>
            /// Details left from this device's previous stroke are dropped before the new down is
            /// recorded.
            /// </summary>
            protected override void OnDown(StylusPointCollectionInfo stylusPointCollectionInfo)
            {
                //com 先清除之前的笔划信息
                WritingInkRecorder.RemoveCollectStrokePointDetail(stylusPointCollectionInfo.StrokeInfo.StylusDeviceId);
                CollectStrokePointDetails(stylusPointCollectionInfo);

                base.OnDown(stylusPointCollectionInfo);
            }

            protected override void OnMove(StylusPointCollectionInfo stylusPointCollectionInfo)
            {
                CollectStrokePointDetails(stylusPointCollectionInfo);
                base.OnMove(stylusPointCollectionInfo);
            }

            protected override void OnUp(StylusPointCollectionInfo stylusPointCollectionInfo)
            {
                CollectStrokePointDetails(stylusPointCollectionInfo);
                base.OnUp(stylusPointCollectionInfo);
            }

            /// <summary>
            /// When the down is not verified for the target, the details stored for that device id
            /// are discarded; the base call still runs.
            /// </summary>
            protected override void OnStylusDownProcessed(object callbackData, bool targetVerified)
            {
                //com WPF 原本实现逻辑里， StylusDown 将在应用界面的 OnStylusDown 线程被反馈，需要删除上一步中写入的缓存
                if (!targetVerified && callbackData is int stylusDeviceId)
                {
                    WritingInkRecorder.RemoveCollectStrokePointDetail(stylusDeviceId);
                }

                base.OnStylusDownProcessed(callbackData, targetVerified);
            }


            private void CollectStrokePointDetails(StylusPointCollectionInfo stylusPointCollectionInfo)
            {
                if (NeedCollectStrokeDetails)
                {
                    WritingInkRecorder.CollectStrokePointDetails(stylusPointCollectionInfo.StrokeInfo.StylusDeviceId,
                        stylusPointCollectionInfo.StylusPlugInCollection);
                }
            }
        }

        #endregion
    }
}
