/*
 * A soft-pen writing mode that can attach point details to each finished stroke. A per-slide
 * settings flag drives this: it is read on switch-on and followed through PropertyChanged. When it
 * is set, a nested renderer passes every down, move and up batch to a shared WritingInkRecorder,
 * and AsInk pops the details recorded for the stroke's stylus device. The recording renderer is
 * created lazily and then kept and toggled. GetDynamicRenderer creates it when the canvas is first
 * built, or the setter swaps it into a canvas that already exists.
 */
using System.ComponentModel;
using System.Windows.Ink;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks
{
    public class RecordSoftPenBoardWritingMode : SoftPenBoardWritingMode
    {
        private bool _needCollectStrokeDetails;

        /// <summary>
        /// An unchanged value returns at once. So if the settings object raises PropertyChanged on
        /// the write below, the handler's echo stops here.
        /// </summary>
        private bool NeedCollectStrokeDetails
        {
            get => _needCollectStrokeDetails;
            set
            {
                if (value == _needCollectStrokeDetails)
                {
                    return;
                }

                if (_recordSoftPenDynamicRenderer != null)
                {
                    _recordSoftPenDynamicRenderer.NeedCollectStrokeDetails = value;
                }
                else if (value && InkCanvas != null)
                {
                    _recordSoftPenDynamicRenderer = new RecordSoftPenDynamicRenderer(InkCanvas, WritingInkRecorder)
                    {
                        NeedCollectStrokeDetails = true
                    };
                    // The old renderer is stopped before it is replaced. The settings are pushed
                    // again because the new renderer has not received them.
                    InkCanvas.DynamicRenderer?.Stop();
                    InkCanvas.DynamicRenderer = _recordSoftPenDynamicRenderer;
                    UpdateInkBoardSettings();
                }

                _needCollectStrokeDetails = value;

                if (_recordSoftPenWritingModeSettings!=null)
                {
                    _recordSoftPenWritingModeSettings.NeedCollectStrokeDetails = value;
                }
                
            }
        }

        private WritingInkRecorder WritingInkRecorder { get; } = new WritingInkRecorder();

        private RecordSoftPenDynamicRenderer _recordSoftPenDynamicRenderer;
        private RecordWritingModeSettings _recordSoftPenWritingModeSettings;

        public RecordSoftPenBoardWritingMode()
        {
        }
        
        private void RecordSoftPenWritingModeSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NeedCollectStrokeDetails = _recordSoftPenWritingModeSettings.NeedCollectStrokeDetails;
        }
        
        protected override void OnSwitchOn()
        {
            var slide = CurrentSlide;
            _recordSoftPenWritingModeSettings = slide.GetSettings<RecordWritingModeSettings>();
            // Read before base.OnSwitchOn so the flag is already set when the base creates the
            // canvas and calls GetDynamicRenderer.
            NeedCollectStrokeDetails = _recordSoftPenWritingModeSettings.NeedCollectStrokeDetails;
            _recordSoftPenWritingModeSettings.PropertyChanged += RecordSoftPenWritingModeSettings_PropertyChanged;
            
            base.OnSwitchOn();
        }

        protected override DynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
        {
            // Once a recording renderer exists it is reused and only its flag is updated. Without
            // one, the flag decides between a new recording renderer and a plain soft-pen
            // renderer.
            var base_result = _recordSoftPenDynamicRenderer as DynamicRenderer;
            if (base_result == null)
            {
                if (NeedCollectStrokeDetails)
                {
                    _recordSoftPenDynamicRenderer =
                        new RecordSoftPenDynamicRenderer(inkCanvas, WritingInkRecorder)
                            { NeedCollectStrokeDetails = true };
                    base_result = _recordSoftPenDynamicRenderer;
                }
                else
                {
                    base_result = new SoftPenBoardDynamicRenderer(inkCanvas);
                }
            }
            else
            {
                _recordSoftPenDynamicRenderer.NeedCollectStrokeDetails = NeedCollectStrokeDetails;
            }

            return base_result;
        }
        protected override void OnSwitchOff()
        {
            _recordSoftPenWritingModeSettings.PropertyChanged -= RecordSoftPenWritingModeSettings_PropertyChanged;
            
            base.OnSwitchOff();
        }

        protected override Ink AsInk(InkSynchronizer.StrokeSynchronizer synchronizer)
        {
            // Details are popped by StylusDeviceId. Each pen's recorded points therefore go to the
            // stroke drawn with that pen, and only when the ink's stroke is a StrokeBase.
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

        /// <summary>
        /// Records each batch before the inherited override rewrites the points, so the recorder
        /// sees them as the plug-in delivered them.
        /// </summary>
        private class RecordSoftPenDynamicRenderer : SoftPenBoardDynamicRenderer
        {
            public RecordSoftPenDynamicRenderer(InkCanvas inkCanvas, WritingInkRecorder writingInkRecorder)
                : base(inkCanvas)
            {
                WritingInkRecorder = writingInkRecorder;
            }

            public bool NeedCollectStrokeDetails { get; set; }

            private WritingInkRecorder WritingInkRecorder { get; }

            protected override void OnDown(StylusPointCollectionInfo stylusPointCollectionInfo)
            {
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

            private void CollectStrokePointDetails(StylusPointCollectionInfo stylusPointCollectionInfo)
            {
                if (NeedCollectStrokeDetails)
                {
                    WritingInkRecorder.CollectStrokePointDetails(stylusPointCollectionInfo);
                }
            }
        }
    }
}
