/*
 * Keeps the pen popup's radio buttons in step with a PenSettingViewModel. When the DataContext
 * changes, it checks the thickness button whose double Tag equals PenThickness and the color
 * button whose SolidColorBrush matches PenColor. In each group, if no button ends up checked, the
 * first button is checked. The Checked handlers write the chosen thickness or color back to the
 * current view model.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.IO;

namespace Sytazo.IxvaVex.PptAssistant.UI;

/// <summary>
/// PenPopupBorder.xaml 的交互逻辑
/// </summary>
public partial class PenPopupBorder
{
    public PenPopupBorder()
    {
        InitializeComponent();

        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // A null or non-PenSettingViewModel DataContext only logs and leaves every button as it
        // was.
        if (e.NewValue is not PenSettingViewModel vm)
        {
            Log.Warn("[DesktopPenPopupBorder] OnDataContextChanged: NewValue is not PenSettingViewModel");
            return;
        }

        // Thickness
        var thicknessButtons = PenThicknessPanel.Children.OfType<RadioButton>().ToList();
        foreach (var button in thicknessButtons)
        {
            // Tag must already hold a boxed double, so a string Tag such as "2" never matches.
            // Equals is exact: 2.0 matches a PenThickness of 2, but 2.0000001 does not.
            if (button?.Tag is double tag && tag.Equals(vm.PenThickness))
            {
                button.IsChecked = true;
                break;
            }
        }

        // Looks at every button's IsChecked, so a button still checked from an earlier view model
        // also suppresses this fallback.
        if (thicknessButtons.All(rb => !rb.IsChecked.GetValueOrDefault()))
        {
            var button = thicknessButtons[0];
            if (button != null)
            {
                button.IsChecked = true;
            }
        }

        // Color
        var colorButtons = PenColorPanel.Children.OfType<RadioButton>().ToList();
        foreach (var button in colorButtons)
        {
            if (button?.Background is SolidColorBrush brush)
            {
                // Color equality compares every channel including alpha, so #80FF0000 does not
                // match #FFFF0000.
                if (brush.Color == vm.PenColor)
                {
                    button.IsChecked = true;
                    break;
                }
            }
        }

        if (colorButtons.All(rb => !rb.IsChecked.GetValueOrDefault()))
        {
            var button = colorButtons[0];
            if (button != null)
            {
                button.IsChecked = true;
            }
        }
    }

    private void ThicknessButton_OnChecked(object sender, RoutedEventArgs e)
    {
        // The property pattern requires Tag to be a double; anything else logs and leaves
        // PenThickness unchanged.
        if (sender is not RadioButton { Tag: double thickness })
        {
            Log.Warn("[DesktopPenPopupBorder] ToggleButton_OnChecked: sender is not RadioButton or Tag is not double");
            return;
        }

        // Checks the current DataContext on every call, so writes go to whichever view model is
        // bound when the button is checked.
        if (DataContext is not PenSettingViewModel vm)
        {
            Log.Warn("[DesktopPenPopupBorder] ToggleButton_OnChecked: DataContext is not PenSettingViewModel");
            return;
        }

        vm.PenThickness = thickness;
    }

    private void ColorButton_OnChecked(object sender, RoutedEventArgs e)
    {
        if (sender is not RadioButton { Background: SolidColorBrush brush })
        {
            Log.Warn("[DesktopPenPopupBorder] ColorButton_OnChecked: sender is not RadioButton or Background is not SolidColorBrush");
            return;
        }

        if (DataContext is not PenSettingViewModel vm)
        {
            Log.Warn("[DesktopPenPopupBorder] ColorButton_OnChecked: DataContext is not PenSettingViewModel");
            return;
        }

        // Only the brush's Color is stored; other brush settings such as its Opacity are not
        // carried over.
        vm.PenColor = brush.Color;
    }
}
