/*
 * Exposes a read-write WPF Color named as a foreground color.
 */
namespace Sytazo.Paint.Inks {
    public interface IForegroundColor {
        System.Windows.Media.Color ForegroundColor { get; set; }
    }
}
