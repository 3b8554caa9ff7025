/*
 * Pen mode for photo shows that, on top of its base class's ink drawing, sends each stroke's
 * points as annotation messages. Each pen-down creates an ink id such as "P7" and appends it to a
 * list for that device. Move and up messages are tagged with the newest id in the list. When a
 * stroke is finished, AsInk takes the oldest id off the list and gives it to the Ink, so the local
 * stroke and the sent annotation share one id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks;
using static Sytazo.Paint.Inks.InkSynchronizer;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;

namespace Sytazo.Norvavan.PhotoShows
{
    internal class PhotoShowsWritingMode : SoftPenBoardWritingMode
    {
        public PhotoShowsWritingMode()
        {
            this._消息限流器 = new 笔迹书写消息限制器();
        }

        private readonly 笔迹书写消息限制器 _消息限流器;
        /// <summary>
        /// The counter is static, so ids keep counting across all instances, and the first pen-down
        /// in the process gets "P1".
        /// </summary>
        private static int _currentInkId = 1;
        private Board _board;

        /// <summary>
        /// For each input device, the ink ids handed out at pen-down that AsInk has not used yet,
        /// oldest first.
        /// </summary>
        private readonly Dictionary<int, List<string>> _deviceIdToInkIdMapping =
            new Dictionary<int, List<string>>();

        protected override void OnSwitchOn()
        {
            base.OnSwitchOn();
            this._board = (Board)base.CurrentSlide.Parent;
        }

        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();
            this._board = null;
        }

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            base.OnDeviceDown(e);

            var inkId = $"P{_currentInkId++}";
            GetInkIdQueue(e.Id).Add(inkId);

            // Color and thickness are read at pen-down and sent only with the first point; later
            // messages carry positions only. The width is rounded with Math.Round's default
            // round-to-even rule, so a thickness of 2.5 is sent as 2 and 3.5 as 4.
            var settings = this._board.GetSettings<InkBoardSettings>();

            var info = new UpdateAnnotationPositionInfo
            {
                AnnotationPositions = new AnnotationPositionInfo[]
                {
                    new()
                    {
                        Ink = inkId,
                        Type = PhotoShowsMessageExtensions.TouchDown,
                        X = base.CurrentSlide.SlideXToMessageX(e.Position.X),
                        Y = base.CurrentSlide.SlideYToMessageY(e.Position.Y),
                        InkAttributes = new InkAttributesInfo
                        {
                            Color = settings.InkColor.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            Width = (int)Math.Round(settings.InkThickness),
                        },
                    }
                }
            };

            // Down and up messages pass true, and move messages pass false.
            this._消息限流器.执行(info, true);
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            base.OnDeviceMove(e);

            // A move from a device that has no recorded pen-down sends nothing.
            string inkId = GetCurrentInkId(e.Id);
            if (inkId != null)
            {
                // One message carries every stylus point of this move event, each converted from
                // slide coordinates to message coordinates.
                var info = new UpdateAnnotationPositionInfo
                {
                    AnnotationPositions = e.GetStylusPoints()
                        .Select(x => new AnnotationPositionInfo
                        {
                            Ink = inkId,
                            Type = PhotoShowsMessageExtensions.TouchMove,
                            X = this.CurrentSlide.SlideXToMessageX(x.X),
                            Y = this.CurrentSlide.SlideYToMessageY(x.Y),
                        })
                        .ToArray()
                };
                this._消息限流器.执行(info, false);
            }
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            base.OnDeviceUp(e);

            // For Magic virtual devices, the dynamic renderer is told the contact has ended, with
            // no extra points. The timestamp comes from the source event, or from
            // Environment.TickCount when there is no source event.
            if (e.VirtualType == VirtualDeviceType.Magic)
            {
                var stylusPoints = new StylusPointCollection();
                InkCanvas.DynamicRenderer.Up(
                    e.Id,
                    e.OriginEventArgs?.Timestamp ?? Environment.TickCount,
                    stylusPoints);
            }

            string inkId = GetCurrentInkId(e.Id);
            if (inkId != null)
            {
                var info = new UpdateAnnotationPositionInfo
                {
                    AnnotationPositions = new AnnotationPositionInfo[]
                    {
                        new()
                        {
                            Ink = inkId,
                            Type = PhotoShowsMessageExtensions.TouchUp,
                            X = base.CurrentSlide.SlideXToMessageX(e.Position.X),
                            Y = base.CurrentSlide.SlideYToMessageY(e.Position.Y),
                        },
                    }
                };

                this._消息限流器.执行(info, true);
            }
        }

        protected override Ink AsInk(StrokeSynchronizer synchronizer)
        {
            List<string> queue = GetInkIdQueue(synchronizer.StylusDeviceId);
            // Returns null when no id is waiting for this device. Ids are used first in, first
            // out: if a device went down twice and left ["P4", "P5"], the first Ink built gets
            // "P4" and the next gets "P5".
            if (queue.Count == 0)
            {
                return null;
            }

            string inkId = queue[0];
            queue.RemoveAt(0);
            var ink = base.AsInk(synchronizer);
            ink.SetId(inkId);
            return ink;
        }

        private List<string> GetInkIdQueue(int deviceId)
        {
            if (!_deviceIdToInkIdMapping.TryGetValue(deviceId, out List<string> queue))
            {
                queue = new List<string>();
                _deviceIdToInkIdMapping.Add(deviceId, queue);
            }

            return queue;
        }

        private string GetCurrentInkId(int deviceId)
        {
            List<string> queue = GetInkIdQueue(deviceId);
            if (queue.Count == 0)
            {
                return null;
            }

            // Returns the newest id, which comes from the latest pen-down on this device.
            return queue[queue.Count - 1];
        }
    }
}
