// Stand-in for Sytazo.Paint.Framework.RecordWritingModeSettings (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Whether writing modes record the details of every stroke point.
    /// </summary>
    public class RecordWritingModeSettings : Settings.BoardSettings
    {
        private bool _needCollectStrokeDetails;

        public bool NeedCollectStrokeDetails
        {
            get => _needCollectStrokeDetails;
            set => SetValue(ref _needCollectStrokeDetails, value, nameof(NeedCollectStrokeDetails));
        }
    }
}
