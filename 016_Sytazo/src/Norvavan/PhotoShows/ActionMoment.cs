/*
 * Three moments, with Dont as zero; PhotoShowsConfiguration.InkFitToCurve defaults to Display.
 */
namespace Sytazo.Norvavan.PhotoShows
{
    public enum ActionMoment
    {
        Dont = 0,
        Display = 1,
        RealTime = 2,
    }
}
