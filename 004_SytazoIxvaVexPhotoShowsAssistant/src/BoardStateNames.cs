namespace Sytazo.IxvaVex.PhotoShowsAssistant
{
    /// <summary>
    /// Board state of the slideshow as the phone names it; the same order as the slideshow's
    /// BoardState.
    /// </summary>
    public enum BoardStateNames
    {
        Select,
        Annotation,
        Eraser
    }
}
