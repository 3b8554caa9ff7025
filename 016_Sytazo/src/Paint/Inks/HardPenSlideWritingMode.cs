/*
 * Slide-level pen mode: an InkCanvas on the current slide uses the slide's InkBoardSettings and a
 * plain DynamicRenderer, with no Board coordinate mapping and no device-id filtering. Every
 * collected stroke is turned into Ink and added to the slide at once. Ending the dry is put off by
 * 15 ms and then queued on the slide's dispatcher at Background priority.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;

// ReSharper disable once CheckNamespace
namespace Sytazo.Paint.Inks
{
    /// <summary>
    ///     启用电磁输入板的笔迹模式
    /// </summary>
    public class HardPenSlideWritingMode : WritingPenMode, IDisposable
    {
        private int _dryingCount;


        protected override void OnSwitchOn()
        {
            var slide = CurrentSlide;

            InkBoardSettings = slide.GetSettings<InkBoardSettings>();

            // The first switch-on creates and initialises the canvas; later ones reattach it and
            // call Start only when it is missing from the slide.
            if (InkCanvas == null)
            {
                InkCanvas = new InkCanvas(false);
                InkCanvas.DynamicRenderer = GetDynamicRenderer(InkCanvas);
                slide.AddUtilities(InkCanvas);
                InkCanvas.Init();
                InkCanvas.StrokesCollected += InkCanvas_StrokesCollected;
            }
            else
            {
                if (slide.ContainsUtilities(InkCanvas) == false)
                {
                    slide.AddUtilities(InkCanvas);
                    InkCanvas.Start();
                }
            }

            InkBoardSettings.PropertyChanged += InkBoardSettings_OnPropertyChanged;
            UpdateInkBoardSettings();

            base.OnSwitchOn();
        }

        /// <summary>
        /// Needs an earlier OnSwitchOn, which sets InkCanvas and the settings object used here.
        /// </summary>
        protected override void OnSwitchOff()
        {
            var slide = CurrentSlide;
            //com 此时画的笔迹会被直接丢掉
            InkCanvas.Stop();
            //com 移除渲染的笔迹纸面
            slide.RemoveUtilities(InkCanvas);
            InkBoardSettings.PropertyChanged -= InkBoardSettings_OnPropertyChanged;
            base.OnSwitchOff();
        }

        protected virtual DynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
        {
            return new DynamicRenderer(inkCanvas);
        }

        protected InkCanvas InkCanvas { get; set; }

        private InkBoardSettings InkBoardSettings { get; set; }

        private void InkBoardSettings_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateInkBoardSettings();
        }

        /// <summary>
        /// This is an async void handler. Each stroke is added by AsInk before the delay. The
        /// counter tracks pending delays, and only the call whose delay ends with none left pending
        /// ends the dry, with its own synchronizer, so bursts within 15 ms share one EndDry.
        /// </summary>
        protected virtual async void InkCanvas_StrokesCollected(object sender,
            InkSynchronizer e)
        {
            foreach (var strokeSynchronizer in e.BeginDry())
            {
                AsInk(strokeSynchronizer);
            }


            _dryingCount++;
            await Task.Delay(15);
            _dryingCount--;

            if (_dryingCount == 0)
            {
                CurrentSlide.Dispatcher.InvokeAsync(() =>
                {
                    e.EndDry();
                }, DispatcherPriority.Background);
            }
        }

        protected virtual void AsInk(InkSynchronizer.StrokeSynchronizer synchronizer)
        {
            var inputStylusPoints = synchronizer.StylusPointCollection;

            // Null or empty points add nothing to the slide.
            if (inputStylusPoints == null || inputStylusPoints.Any() == false)
            {
                return;
            }

            var slide = CurrentSlide;

            //com 递增
            var combinedStroke = new CombinedStroke(inputStylusPoints, synchronizer.DrawingAttributes);
            combinedStroke.GetGeometry(synchronizer.DrawingAttributes);
            var inking = new Ink(combinedStroke);
            slide.Add(inking);
        }

        protected void UpdateInkBoardSettings()
        {
            InkCanvas.DynamicRenderer.UpdateInkBoardSettings(InkBoardSettings);
        }


        public void Dispose()
        {
            InkCanvas?.Dispose();
        }
    }
}
