/*
 * Slide-level soft-pen mode that can record per-point stroke details. A nested renderer writes
 * each device's details into a WritingInkRecorder on down, move and up. AsInk builds a
 * HardPenStroke from each collected stroke, pops those details onto it when the recording renderer
 * exists, and adds the Ink to the slide. Recording follows the current slide's
 * RecordWritingModeSettings between switch-on and switch-off, kept in step by the
 * NeedCollectStrokeDetails property.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;

// ReSharper disable once CheckNamespace
namespace Sytazo.Paint.Inks
{
    /// <inheritdoc />
    /// <summary>
    ///     启用电磁输入板的笔迹模式
    /// </summary>
    public class RecordSoftPenSlideWritingMode : SoftPenSlideWritingMode
    {
        private RecordSoftPenDynamicRenderer _recordSoftPenDynamicRenderer;
        private RecordWritingModeSettings    _recordSoftPenWritingModeSettings;
        /// <summary>
        /// Starts true, so unless the settings say otherwise, the first renderer built is the
        /// recording one.
        /// </summary>
        private bool _needCollectStrokeDetails = true;

        private WritingInkRecorder WritingInkRecorder { get; } = new();

        /// <summary>
        /// [容易让人误解导致困扰]
        /// Obsolete: 请使用 RecordSoftPenWritingModeSettings 设置
        /// 是否需要在笔迹中采集笔划详细信息
        /// 需要在笔画中采集详细信息，不需要获取画布上画笔在即时画布上绘制的笔迹
        /// </summary>
        [Obsolete("请使用 RecordSoftPenWritingModeSettings 设置")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool NeedCollectStrokeDetails
        {
            // Reports the renderer's flag once a recording renderer exists, and the stored field
            // before that.
            get => _recordSoftPenDynamicRenderer?.NeedCollectStrokeDetails ?? _needCollectStrokeDetails;
            set
            {
                // The comparison uses the field; assigning it before the settings write-back makes
                // a re-entrant PropertyChanged stop here.
                if (value == _needCollectStrokeDetails)
                {
                    return;
                }

                if (_recordSoftPenDynamicRenderer != null)
                {
                    _recordSoftPenDynamicRenderer.NeedCollectStrokeDetails = value;
                }
                else
                {
                    // A newly swapped-in recording renderer gets UpdateInkBoardSettings so it
                    // carries the slide's ink settings. Once installed it stays, and later toggles
                    // only flip its flag.
                    if (value && InkCanvas != null)
                    {
                        _recordSoftPenDynamicRenderer =
                            new RecordSoftPenDynamicRenderer(InkCanvas, WritingInkRecorder)
                            {
                                NeedCollectStrokeDetails = true
                            };
                        InkCanvas.DynamicRenderer         =  _recordSoftPenDynamicRenderer;
                        UpdateInkBoardSettings();
                    }
                }

                _needCollectStrokeDetails = value;
                if (_recordSoftPenWritingModeSettings != null)
                {
                    _recordSoftPenWritingModeSettings.NeedCollectStrokeDetails = value;
                }
            }
        }

        protected override DynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
        {
            // Reuses an existing recording renderer and syncs its flag from the field. Otherwise
            // it builds a recording renderer when the flag is true, or a plain soft renderer.
            SoftPenSlideDynamicRenderer handWritingRenderer = _recordSoftPenDynamicRenderer;
            if (handWritingRenderer == null)
            {
                if (NeedCollectStrokeDetails)
                {
                    _recordSoftPenDynamicRenderer
                        = new RecordSoftPenDynamicRenderer(inkCanvas, WritingInkRecorder)
                        {
                            NeedCollectStrokeDetails = true
                        };
                    handWritingRenderer = _recordSoftPenDynamicRenderer;
                }
                else
                {
                    handWritingRenderer = new SoftPenSlideDynamicRenderer(inkCanvas);
                }
            }
            else
            {
                _recordSoftPenDynamicRenderer.NeedCollectStrokeDetails = _needCollectStrokeDetails;
            }

            return handWritingRenderer;
        }

        protected override void OnSwitchOn()
        {
            _recordSoftPenWritingModeSettings = CurrentSlide.GetSettings<RecordWritingModeSettings>();
            // Read before base.OnSwitchOn. On the first switch-on the canvas is null, so the
            // setter only stores the value, and the base builds the renderer through
            // GetDynamicRenderer. With the default true and settings also true, the setter returns
            // at once.
            NeedCollectStrokeDetails          = _recordSoftPenWritingModeSettings.NeedCollectStrokeDetails;
            _recordSoftPenWritingModeSettings.PropertyChanged += RecordSoftPenWritingModeSettings_PropertyChanged;
            base.OnSwitchOn();
        }

        protected override void OnSwitchOff()
        {
            _recordSoftPenWritingModeSettings.PropertyChanged -= RecordSoftPenWritingModeSettings_PropertyChanged;
            base.OnSwitchOff();
        }

        /// <summary>
        /// Does not call the base. Each stroke becomes a HardPenStroke that takes only the points,
        /// color and width, and details are popped whenever the recording renderer exists, whatever
        /// the flag.
        /// </summary>
        protected override void AsInk(InkSynchronizer.StrokeSynchronizer synchronizer)
        {
            var hardPenStroke = new HardPenStroke(synchronizer.StylusPointCollection, 
                synchronizer.DrawingAttributes.Color, synchronizer.DrawingAttributes.Width);

            //com 采集笔画的节点信息
            if (_recordSoftPenDynamicRenderer != null)
            {
                //com 获取临时笔迹采集的笔画信息
                hardPenStroke.StrokePointDetailsList = WritingInkRecorder.PopStrokePointDetails(synchronizer.StylusDeviceId);
            }

            var ink = new Ink(hardPenStroke);

            CurrentSlide.Add(ink);
        }

        private void RecordSoftPenWritingModeSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NeedCollectStrokeDetails = _recordSoftPenWritingModeSettings.NeedCollectStrokeDetails;
        }

        #region Nested type: RecordSoftPenDynamicRenderer

        private class RecordSoftPenDynamicRenderer : SoftPenSlideDynamicRenderer
        {
            public RecordSoftPenDynamicRenderer(InkCanvas inkCanvas, WritingInkRecorder writingInkRecorder) :
                base(inkCanvas)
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
                // Skipped while the flag is off, so turning recording off leaves the renderer
                // drawing as usual.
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
