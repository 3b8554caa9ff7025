/*
 * Hosts the ink board control in a transparent desktop window and switches the window between
 * letting clicks through and capturing them, as the control reports. Key presses are turned into
 * slide-show commands.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Sytazo.Paint.Framework;

using Sytazo.Windows.Controls;

namespace Sytazo.IxvaVex.PptAssistant.UI
{
   /// <summary>
   /// MainInkBoardWindow.xaml 的交互逻辑。
   /// </summary>
   public partial class MainInkBoardWindow : PerformanceDesktopTransparentWindow
   {
      public MainInkBoardWindow()
      {
         this.InitializeComponent();
         // The event fires only on change, so the current value is applied once right after
         // subscribing.
         MainInkBoard.IsNeedHitThroughChanged += (s, e) => { this.SetTransparentHitThrough(e); };
         this.SetTransparentHitThrough(MainInkBoard.IsNeedHitThrough);
      }

      protected override void OnKeyDown(KeyEventArgs e)
      {
         if (Keyboard.Modifiers == ModifierKeys.Alt)
         {
            // Alt+Space and Alt+F4 are marked handled and skip the base handler, so the window
            // does not act on them.
            if (e.SystemKey == Key.Space || e.SystemKey == Key.F4)
            {
               e.Handled = true;
               return;
            }
         }

         // Escape and the page keys run shared commands if those are set; every key except the
         // swallowed Alt combinations still reaches the base handler.
         switch (e.Key)
         {
            case Key.Escape:
               PptAssistantCommands.Exit?.Execute(null);
               break;
            case Key.Up:
            case Key.Left:
            case Key.PageUp:
               PptAssistantCommands.PreviousPage?.Execute(null);
               break;
            case Key.Down:
            case Key.Right:
            case Key.PageDown:
               PptAssistantCommands.NextPage?.Execute(null);
               break;
         }

         base.OnKeyDown(e);
      }

      

      private void SetTransparentHitThrough(bool needThrough)
      {
         if (needThrough) SetTransparentHitThrough();
         else SetTransparentNotHitThrough();
      }

      public Board InkBoard => MainInkBoard.InkBoard;

      /// <summary>
      /// 清除所有页面。
      /// </summary>
      public void ClearAllSlides()
      {
         MainInkBoard.ClearAllSlides();
      }

      /// <summary>
      /// 清除当前页。
      /// </summary>
      public void ClearCurrentSlide()
      {
         MainInkBoard.ClearCurrentSlide();
      }
   }
}
