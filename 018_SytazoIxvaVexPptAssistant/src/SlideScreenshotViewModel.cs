namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// One thumbnail of the slide list.
/// </summary>
internal class SlideScreenshotViewModel
{
    public SlideScreenshotViewModel(int index, string imagePath)
    {
        Index = index;
        ImagePath = imagePath;
    }

    /// <summary>
    /// 1-based slide number, as the slide show and the phone count.
    /// </summary>
    public int Index { get; }

    /// <summary>
    /// The exported slide image.
    /// </summary>
    public string ImagePath { get; }
}
