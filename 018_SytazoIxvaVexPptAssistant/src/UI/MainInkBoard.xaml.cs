/*
 * Overlays an ink board on a PowerPoint slide show and keeps it in step with the show through
 * dependency properties. Pen colour and thickness changes are written into the board's
 * InkBoardSettings. A mode change swaps the board's input mode. Slide-count and page-number
 * changes add, remove and navigate board slides, giving each presentation page its own ink page.
 * Mode and end-page changes both end in UpdateBackground, which sets visibility and decides
 * whether clicks should pass through, reporting that through IsNeedHitThroughChanged. Every slide
 * this control creates shares one transparent background info object.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Sytazo.IO;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Settings;
using SelectionMode = Sytazo.Paint.Framework.SelectionMode;

namespace Sytazo.IxvaVex.PptAssistant.UI
{
   /// <summary>
   /// MainInkBoard.xaml 的交互逻辑。
   /// </summary>
   public partial class MainInkBoard : UserControl
   {
      public MainInkBoard()
      {
         this.InitializeComponent();
         this.InkBoard.Background = Brushes.Transparent;
         // The first slide gets the shared background info, and slides created later in
         // ClearAllSlides and in the page and count handlers receive the same instance.
         this.InkBoard.CurrentSlide.BackgroundInfo = _currentSlideBackgroundInfo;
      }

      /// <summary>当前 PPT 页码。</summary>
      public int CurrentSlidePageNumber
      {
         get => (int)GetValue(CurrentSlidePageNumberProperty);
         set => SetValue(CurrentSlidePageNumberProperty, value);
      }

      /// <summary>当前 PPT 幻灯片总页数。</summary>
      public int SlideCount
      {
         get => (int)GetValue(SlideCountProperty);
         set => SetValue(SlideCountProperty, value);
      }

      /// <summary>是否放映结束页。</summary>
      public bool IsEndPage
      {
         get => (bool)GetValue(IsEndPageProperty);
         set => SetValue(IsEndPageProperty, value);
      }

      public static readonly DependencyProperty PenColorProperty
         = DependencyProperty.Register(nameof(PenColor),
            typeof(Color),
            typeof(MainInkBoard),
            new PropertyMetadata(default(Color),
               OnPenColorChanged));

      public Color PenColor
      {
         get => (Color)GetValue(PenColorProperty);
         set => SetValue(PenColorProperty, value);
      }

      public static readonly DependencyProperty PenThicknessProperty
         = DependencyProperty.Register(nameof(PenThickness),
            typeof(double),
            typeof(MainInkBoard),
            new PropertyMetadata(default(double),
               OnPenThicknessChanged));

      public double PenThickness
      {
         get => (double)GetValue(PenThicknessProperty);
         set => SetValue(PenThicknessProperty, value);
      }

      /// <summary>
      /// The default is Select, and WPF does not run OnModeChanged for a default value, so this
      /// control sets the board's mode only once the property first changes.
      /// </summary>
      public static readonly DependencyProperty PowerPointModeProperty
         = DependencyProperty.Register(nameof(PowerPointMode),
            typeof(PowerPointMode),
            typeof(MainInkBoard),
            new PropertyMetadata(PowerPointMode.Select,
               OnModeChanged));

      public PowerPointMode PowerPointMode
      {
         get => (PowerPointMode)GetValue(PowerPointModeProperty);
         set => SetValue(PowerPointModeProperty, value);
      }

      /// <summary>
      /// The default of 0 does not trigger the callback; once the property is set, the instance
      /// handler clamps the value and turns it into a 0-based board index.
      /// </summary>
      public static readonly DependencyProperty CurrentSlidePageNumberProperty
         = DependencyProperty.Register(nameof(CurrentSlidePageNumber),
            typeof(int),
            typeof(MainInkBoard),
            new PropertyMetadata(0,
               OnCurrentSlidePageNumberChanged));

      public static readonly DependencyProperty SlideCountProperty
         = DependencyProperty.Register(nameof(SlideCount),
            typeof(int),
            typeof(MainInkBoard),
            new PropertyMetadata(0,
               OnSlideCountChanged));

      public static readonly DependencyProperty IsEndPageProperty
         = DependencyProperty.Register(nameof(IsEndPage),
            typeof(bool),
            typeof(MainInkBoard),
            new PropertyMetadata(false,
               OnIsEndPageChanged));

      /// <summary>
      /// This single instance is handed to every slide this control creates, so all ink pages use
      /// the same transparent brush info.
      /// </summary>
      private readonly MediaBrushInfo _currentSlideBackgroundInfo = new MediaBrushInfo(Brushes.Transparent);

      /// <summary>获取橡皮模式实例。</summary>
      private readonly Lazy<EraserMode> _eraserMode = new Lazy<EraserMode>(() => new EraserMode());

      /// <summary>获取选择模式实例。</summary>
      private readonly Lazy<SelectionMode> _selectionMode = new Lazy<SelectionMode>(() => new SelectionMode());

      /// <summary>获取画笔模式实例。</summary>
      private readonly Lazy<SoftPenMode> _softPenMode = new Lazy<SoftPenMode>(() => new SoftPenMode());

      private static void OnIsEndPageChanged(DependencyObject d,
         DependencyPropertyChangedEventArgs e)
      {
         if (!(d is MainInkBoard slideInkBoardControl)) return;
         // Non-bool values are ignored; otherwise the new value itself is not read, and only the
         // background is recomputed.
         if (!(e.NewValue is bool)) return;

         slideInkBoardControl.UpdateBackground();
      }

      /// <summary>
      /// 更新墨迹图板的背景。
      /// </summary>
      private void UpdateBackground()
      {
         bool needShowBoard = NeedShowBoard();
         bool needTransparentBackground = NeedTransparentBackground();

         // 背景与可见性。
         this.InkBoard.Visibility = needShowBoard ? Visibility.Visible : Visibility.Collapsed;
         // Clicks pass through in Select mode or when the board is hidden on the end page, so only
         // Pen and Eraser on a normal page capture input; for example, Pen on the end page gives a
         // collapsed board with hit-through true.
         IsNeedHitThrough = needTransparentBackground || !needShowBoard;
         // Outside Select mode the control is filled with black at alpha 1 of 255, which is
         // practically invisible, instead of the fully transparent brush.
         this.Background = needTransparentBackground
            ? Brushes.Transparent
            : new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));

         // These local helpers read the current property values, so UpdateBackground has to run
         // after IsEndPage or PowerPointMode has taken its new value.
         bool NeedShowBoard()
         {
            if (this.IsEndPage) return false;

            return true;
         }

         bool NeedTransparentBackground()
         {
            if (this.PowerPointMode == PowerPointMode.Select) return true;

            return false;
         }
      }

      public event EventHandler<bool>? IsNeedHitThroughChanged;

      /// <summary>
      /// 是否需要穿透点击。
      /// </summary>
      public bool IsNeedHitThrough
      {
         get => _isNeedHitThrough;
         private set
         {
            // The event is raised only on an actual change, so a listener must read the current
            // value once when it subscribes.
            if(_isNeedHitThrough == value) return;
            _isNeedHitThrough = value;
            IsNeedHitThroughChanged?.Invoke(this, value);
         }
      }

      /// <summary>
      /// It starts true, matching Select, the default mode.
      /// </summary>
      private bool _isNeedHitThrough = true;

      /// <summary>
      /// 清除所有页面。
      /// </summary>
      public void ClearAllSlides()
      {
         // After clearing, the shared background is reapplied to whatever slide is current, as the
         // constructor does.
         InkBoard.Clear();
         InkBoard.CurrentSlide.BackgroundInfo = _currentSlideBackgroundInfo;
      }

      /// <summary>
      /// 清除当前页。
      /// </summary>
      public void ClearCurrentSlide()
      {
         // Only Element objects on the current page are removed; the page itself and the page
         // count stay.
         InkBoard.CurrentSlide.RemoveAll<Element>();
      }

      private static void OnPenColorChanged(DependencyObject d,
         DependencyPropertyChangedEventArgs e)
      {
         if (!(d is MainInkBoard slideInkBoardControl)) return;
         if (!(e.NewValue is Color color)) return;

         slideInkBoardControl.SetPenColor(color);
      }

      private void SetPenColor(Color color)
      {
         InkBoard.GetSettings<InkBoardSettings>().InkColor = color;
      }

      private static void OnPenThicknessChanged(DependencyObject d,
         DependencyPropertyChangedEventArgs e)
      {
         if (!(d is MainInkBoard slideInkBoardControl)) return;
         if (!(e.NewValue is double thickness)) return;

         slideInkBoardControl.SetThickness(thickness);
      }

      private void SetThickness(double thickness)
      {
         InkBoard.GetSettings<InkBoardSettings>().InkThickness = thickness;
      }

      private static void OnModeChanged(DependencyObject d,
         DependencyPropertyChangedEventArgs e)
      {
         if (!(d is MainInkBoard slideInkBoardControl)) return;
         if (!(e.NewValue is PowerPointMode mode)) return;

         switch (mode)
         {
            case PowerPointMode.Select:
               slideInkBoardControl.GotoSelectionMode();
               break;
            case PowerPointMode.Pen:
               slideInkBoardControl.GotoPenMode();
               break;
            case PowerPointMode.Eraser:
               slideInkBoardControl.GotoEraserMode();
               break;
            // An unrecognised mode leaves the board's mode and the background as they were.
            default:
               return;
         }
      }

      private void GotoSelectionMode()
      {
         // Each Lazy creates its mode object on first use and returns that same instance on every
         // later switch.
         InkBoard.Mode = _selectionMode.Value;
         UpdateBackground();
      }

      private void GotoPenMode()
      {
         InkBoard.Mode = _softPenMode.Value;
         UpdateBackground();
      }

      private void GotoEraserMode()
      {
         InkBoard.Mode = _eraserMode.Value;
         UpdateBackground();
      }

      private static void OnCurrentSlidePageNumberChanged(DependencyObject d,
         DependencyPropertyChangedEventArgs e)
      {
         if (!(d is MainInkBoard slideInkBoardControl)) return;
         if (!(e.NewValue is int pageNumber)) return;

         slideInkBoardControl.OnCurrentSlidePageNumberChanged(pageNumber);
      }

      private void OnCurrentSlidePageNumberChanged(int pageNumber)
      {
         // Page numbers are 1-based; a value below 1 falls back to page 1.
         if (pageNumber < 1)
         {
            Log.Warn($"页面页码不应该小于1，当前值：{pageNumber}，已自动重置为1");
            pageNumber = 1;
         }
         else if (pageNumber > InkBoard.Slides.Count)
         {
            // Pages past the end are created on demand up to 1000; a larger number is treated as
            // invalid and falls back to page 1.
            if (pageNumber > 1000)
            {
               Log.Warn($"页面页码不应该大于幻灯片总数，当前值：{pageNumber}，幻灯片总数：{this.SlideCount}，已自动重置为1");
               pageNumber = 1;
            }
            else
            {
               Log.Warn($"页面页码不应该大于幻灯片总数，当前值：{pageNumber}，幻灯片总数：{this.SlideCount}，自动创建后续页面");
               // Only the length of the range matters: with 3 board slides and pageNumber 5 it
               // yields two items, so two slides are inserted and GoTo(4) then shows the fifth.
               InkBoard.Insert(Enumerable.Range(InkBoard.Slides.Count + 1, pageNumber - InkBoard.Slides.Count)
                  .Select(_ => new Slide {BackgroundInfo = _currentSlideBackgroundInfo})
                  .ToList());
            }
         }

         // This turns the 1-based page number into the board's 0-based index.
         InkBoard.GoTo(pageNumber - 1);
      }

      private static void OnSlideCountChanged(DependencyObject d,
         DependencyPropertyChangedEventArgs e)
      {
         if (!(d is MainInkBoard slideInkBoardControl)) return;
         if (!(e.NewValue is int slideCount)) return;

         slideInkBoardControl.OnSlideCountChanged(slideCount);
      }

      private void OnSlideCountChanged(int slideCount)
      {
         // 墨迹的插入与删除页面是强绑定的。在插入页面时，只能给高于上一个的值但是不能跳过任意个页面。

         if (slideCount < 1)
         {
            Log.Warn($"幻灯片总数不应该小于1，当前值：{slideCount}，已自动重置为1");
            slideCount = 1;
         }

         if (slideCount < InkBoard.Slides.Count)
         {
            // Shrinking passes the indices from slideCount to the end: with 8 slides and
            // slideCount 5 that is 5, 6 and 7, the last three pages.
            InkBoard.DeleteAt(Enumerable.Range(slideCount, InkBoard.Slides.Count - slideCount));
         }
         else if (slideCount > InkBoard.Slides.Count)
         {
            // Growing appends slides with the shared background, so 3 slides and slideCount 5 add
            // two; an equal count changes nothing.
            InkBoard.Insert(Enumerable.Range(InkBoard.Slides.Count + 1, slideCount - InkBoard.Slides.Count)
               .Select(_ => new Slide {BackgroundInfo = _currentSlideBackgroundInfo}).ToList());
         }
      }
   }
}
