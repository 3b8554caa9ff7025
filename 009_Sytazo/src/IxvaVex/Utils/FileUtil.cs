/*
 * Builds Microsoft.Win32 open-file dialogs whose filter pairs a label looked up through Lang.Get
 * with a semicolon-separated extension pattern.
 */
using System.Linq;
using Sytazo.Linq;
using Microsoft.Win32;

namespace Sytazo.IxvaVex.Utils;

public static class FileUtil
{
    public const string PngImageExtension = ".png";

    public const string BmpImageExtension = ".bmp";

    public const string JpgImageExtension = ".jpg";

    public const string JpegImageExtension = ".jpeg";

    public const string GifImageExtension = ".gif";

    public const string SvgImageExtension = ".svg";

    private const string ImportImageLangKey = "Lang.Import.ImageFiles";
    private const string ShowTextAndExtsFormat = "{0}({1})|{1}";

    public static readonly string[] ImageType =
    {
        PngImageExtension, BmpImageExtension, JpgImageExtension, JpegImageExtension, GifImageExtension, SvgImageExtension
    };

    public static OpenFileDialog GetOpenBitmapImageDialog()
    {
        string? normalImageExt = null;
        // Concatenates the still-image extensions into *.png;*.bmp;*.jpg;*.jpeg; with the trailing
        // semicolon included; starting from null works because string concatenation treats null as
        // empty.
        ImageType.Where(x => x != GifImageExtension && x != SvgImageExtension).ForEach(x => { normalImageExt += "*" + x + ";"; });
        return GetOpenDialog(ImportImageLangKey, normalImageExt);
    }

    public static OpenFileDialog GetOpenDialog(string fileTypeLangKey, string fileExts, bool multiselect = false)
    {
        var openDialog = new OpenFileDialog();
        // With the format above, label L and pattern P give the filter L(P)|P: the text shown in
        // the type list, then the pattern applied.
        openDialog.Filter = string.Format(ShowTextAndExtsFormat, Sytazo.Windows.Localization.Lang.Get(fileTypeLangKey), fileExts);
        openDialog.Title = Sytazo.Windows.Localization.Lang.Get(fileTypeLangKey);
        openDialog.Multiselect = multiselect;
        return openDialog;
    }
}
