/*
 * Decides whether a device input is an eraser gesture and sizes the eraser from the contact area.
 * Both public methods read the slide's EraserGestureSettings, then GetTouchArea picks a contact
 * area source by the configured priority: the CV touch SDK through RawTouch, or WPF data read
 * either from the raw stylus input report or from the touch device's touch point. The area travels
 * with a tag for the source that produced it, so the settings can judge sizes per source. Two
 * static flags turn off a reflection path for the rest of the process after it fails, and one
 * reflection getter cache is shared by all calls.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Sytazo.Cache;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks.Hardware.RawTouchEngine;
using Sytazo.Paint.Settings;
using Sytazo.Reflection;
using Sytazo.Windows.Input;
using TouchArea = Sytazo.Paint.Inks.Hardware.RawTouchEngine.TouchArea;

namespace Sytazo.Paint.Inks
{
    public static class EraserGestureHelper
    {
        /// <summary>
        /// Cleared when a member lookup on the raw input path fails; from then on
        /// GetTouchAreaByWpfTouchPoint uses the touch device path instead.
        /// </summary>
        private static bool _useRawInputMethod = true;
        /// <summary>
        /// Cleared after the first exception while reading the stylus device's TouchDevice, after
        /// which GetTouchDevice returns null for stylus events.
        /// </summary>
        private static bool _canGetTouchDevice = true;

        /// <summary>
        /// The factory finds the property among public and non-public instance properties; a
        /// missing one throws MissingFieldException, a MissingMemberException, which
        /// GetTouchAreaByWpfWithRawInput catches to turn its path off.
        /// </summary>
        private static readonly CachePool<(Type Type, string PropertyName), Func<object, object>> Cache = new CachePool<(Type Type, string PropertyName), Func<object, object>>((info) =>
        {
            var (type, propertyName) = info;
            var property = type.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (property == null)
            {
                throw new MissingFieldException(propertyName);
            }

            return (o) => property.GetValue(o, null);
        }, false);

        [Obsolete("此方法命名不对，请使用 IsEraserGesture 方法")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool IsEraserGestrue(DeviceInputEventArgs e, Slide slide)
        {
            return IsEraserGesture(e, slide);
        }

        public static bool IsEraserGesture(DeviceInputEventArgs e, Slide slide)
        {
            // Dual-type input never counts as an eraser gesture, whatever the settings say.
            if (e.Type == DeviceType.Dual)
            {
                return false;
            }

            if (slide == null) return false;
            var settings = GetEraserGestureSettings(slide);
            if (settings != null)
            {
                // A custom predicate replaces the built-in size test entirely and runs before the
                // stylus check, so it also sees input whose origin is not a stylus event.
                if (settings.OnIsEraserGestureByInputArgs != null)
                {
                    return settings.OnIsEraserGestureByInputArgs.Invoke(e, slide);
                }

                // The built-in test needs a stylus event, and no contact area from any source
                // means no gesture.
                if (!(e.OriginEventArgs is StylusEventArgs)) return false;
                var (touchArea, source) = GetTouchArea(e, slide);
                if (touchArea == null) return false;
                return settings.IsEraserGesture(touchArea.Size, source);
            }

            return false;
        }

        /// <summary>
        /// Returns null when no contact area is found or the slide lacks either settings object;
        /// otherwise the eraser setting's size scaled by the gesture ratio.
        /// </summary>
        public static Size? GetEraserSize(DeviceInputEventArgs args, Slide slide)
        {
            var (touchArea, source) = GetTouchArea(args, slide);
            return NormalizeSize(touchArea?.Size, slide, source);
        }

        /// <summary>
        /// The returned tag names the source that actually produced the area and can differ from
        /// the configured one: under TouchSdkFirst with no CV frame, a WPF area is tagged
        /// WpfTouchPointFirst. A null area keeps the configured tag, and any value other than None
        /// and the two priorities throws NotSupportedException.
        /// </summary>
        private static (TouchArea, EraserGestureTouchInfoSource) GetTouchArea(DeviceInputEventArgs args, Slide slide)
        {
            var settings = GetEraserGestureSettings(slide);
            if (settings == null || settings.EraserGestureTouchInfoSource == EraserGestureTouchInfoSource.None)
            {
                return (null, EraserGestureTouchInfoSource.None);
            }

            if (settings.EraserGestureTouchInfoSource == EraserGestureTouchInfoSource.TouchSdkFirst)
            {
                if (settings.CanUseCVTouch && CVTouchInfoProvider.HasInitialized && CVTouchInfoProvider.IsCVTouchFrame == true)
                {
                    // Once the SDK path is taken, its result is returned as is, even null, with no
                    // fallback to WPF.
                    var result = GetTouchAreaByTouchSdk(args, slide);
                    return (result, EraserGestureTouchInfoSource.TouchSdkFirst);
                }

                var wpfResult = GetTouchAreaByWpfTouchPoint(args, slide);
                return wpfResult != null
                    ? (wpfResult, EraserGestureTouchInfoSource.WpfTouchPointFirst)
                    : (null, EraserGestureTouchInfoSource.TouchSdkFirst);
            }

            if (settings.EraserGestureTouchInfoSource == EraserGestureTouchInfoSource.WpfTouchPointFirst)
            {
                var wpfResult = GetTouchAreaByWpfTouchPoint(args, slide);
                if (wpfResult != null)
                {
                    return (wpfResult, EraserGestureTouchInfoSource.WpfTouchPointFirst);
                }

                // The SDK is used only when WPF gave no area.
                if (settings.CanUseCVTouch && CVTouchInfoProvider.HasInitialized && CVTouchInfoProvider.IsCVTouchFrame == true)
                {
                    var result = GetTouchAreaByTouchSdk(args, slide);
                    return (result, EraserGestureTouchInfoSource.TouchSdkFirst);
                }

                return (null, EraserGestureTouchInfoSource.WpfTouchPointFirst);
            }

            throw new NotSupportedException($"{settings.EraserGestureTouchInfoSource} is not supported.");
        }

        private static TouchArea GetTouchAreaByTouchSdk(DeviceInputEventArgs args, Slide slide)
        {
            // The slide-relative position is converted to a screen point before querying RawTouch.
            return RawTouch.GetTouchArea(slide.PointToScreen(args.Position));
        }

        private static TouchArea GetTouchAreaByWpfTouchPoint(DeviceInputEventArgs args, Slide slide)
        {
            // The raw input path is tried first; after it is turned off, the touch device path is
            // used, which needs the slide to find its window.
            if (!_useRawInputMethod)
            {
                return GetTouchAreaByWpfWithDevice(args, slide);
            }
            else
            {
                return GetTouchAreaByWpfWithRawInput(args);
            }
        }

        private static TouchArea GetTouchAreaByWpfWithDevice(DeviceInputEventArgs args, Slide slide)
        {
            var window = Window.GetWindow(slide);
            var touchPoint = GetTouchDevice(args.OriginEventArgs)?.GetTouchPoint(window);
            if (touchPoint == null)
            {
                return null;
            }

            // An empty or zero size is treated as no contact area.
            if (touchPoint.Size == Size.Empty || touchPoint.Size == default)
            {
                return null;
            }

            return new TouchArea
            {
                Position = touchPoint.Position,
                Size = touchPoint.Size,
            };
        }

        private static TouchArea GetTouchAreaByWpfWithRawInput(DeviceInputEventArgs args)
        {
            // GetEraserSize does not check the device type, so dual input is stopped here on the
            // raw input path.
            if (args.Type == DeviceType.Dual)
            {
                return null;
            }

            try
            {
                // Both properties are read by reflection. A missing member, including
                // MissingFieldException from the cache, turns this path off for good. Any other
                // exception, including a null report, returns null for this event only.
                var inputReport = GetPropertyCache(args.OriginEventArgs, "InputReport");
                // A report of another type throws InvalidCastException, which the general catch
                // turns into null.
                var rawStylusInput = (System.Windows.Input.StylusPlugIns.RawStylusInput)GetPropertyCache(inputReport, "RawStylusInput");
                if (rawStylusInput == null)
                {
                    return null;
                }

                // LastOrDefault gives a default StylusPoint when the report has no points, and
                // that point is still measured.
                var position = rawStylusInput.GetStylusPoints().LastOrDefault();
                var width = TouchAreaHelper.GetStylusPointWidthOrHeight(position, true);
                var height = TouchAreaHelper.GetStylusPointWidthOrHeight(position, false);
                return new TouchArea
                {
                    Position = position.ToPoint(),
                    Size = new Size(width, height)
                };
            }
            catch (MissingMemberException e)
            {
                // Only a missing member turns this path off; it is logged, and later calls no
                // longer reach this method.
                _useRawInputMethod = false;
                InkTracer.LogTracer.Error(e);
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Scales the eraser setting's size by a ratio the gesture settings derive from the contact
        /// size and source, then clamps it to MaxEraserSize. For example, a 40 x 60 setting with
        /// ratio 1.5 gives 60 x 90, and a maximum of 50 x 100 turns that into 50 x 90.
        /// </summary>
        private static Size? NormalizeSize(Size? size, Slide slide, EraserGestureTouchInfoSource source)
        {
            if (size == null || slide == null)
            {
                return null;
            }

            var eraserSize = GetEraserSettings(slide)?.GetEraserSize();
            var gestureSetting = GetEraserGestureSettings(slide);

            if (eraserSize != null && gestureSetting != null)
            {
                var ratio = gestureSetting.GetEraserSizeRatio(size.Value, source);
                var settings = new Size(eraserSize.Value.Width * ratio, eraserSize.Value.Height * ratio);

                // Each side is clamped on its own, so the aspect ratio can change.
                if (gestureSetting.MaxEraserSize != null)
                {
                    settings.Width = Math.Min(settings.Width, gestureSetting.MaxEraserSize.Value.Width);
                    settings.Height = Math.Min(settings.Height, gestureSetting.MaxEraserSize.Value.Height);
                }

                return settings;
            }

            return null;
        }

        private static TouchDevice GetTouchDevice(InputEventArgs args)
        {
            // Touch events carry the device directly; stylus events read the stylus device's
            // TouchDevice by name through Reflector; any other input gives null.
            if (args is TouchEventArgs te)
            {
                return te.TouchDevice;
            }

            if (!(args is StylusEventArgs se))
            {
                return null;
            }


            try
            {
                if (!_canGetTouchDevice)
                {
                    return null;
                }

                return (TouchDevice)Reflector.GetProperty(se.StylusDevice, "TouchDevice");
            }
            catch
            {
                // Any failure here, including a failed cast, turns this lookup off for the
                // process; a null result does not.
                _canGetTouchDevice = false;
                return null;
            }
        }

        [CanBeNull]
        private static EraserGestureSettings GetEraserGestureSettings(Slide slide)
        {
            if (slide == null)
            {
                return null;
            }

            return slide.GetSettings<EraserGestureSettings>();
        }

        [CanBeNull]
        private static EraserSettings GetEraserSettings(Slide slide)
        {
            if (slide == null)
            {
                return null;
            }

            return slide.GetSettings<EraserSettings>();
        }

        private static object GetPropertyCache(object obj, string propertyName)
        {
            // The key uses the object's runtime type, so each concrete event-args type gets its
            // own getter.
            return Cache[(obj.GetType(), propertyName)].Invoke(obj);
        }
    }
}
