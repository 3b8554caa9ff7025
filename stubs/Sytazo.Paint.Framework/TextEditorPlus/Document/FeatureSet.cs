// Stand-in for Sytazo.Windows.TextEditorPlus.Document.FeatureSet (the maker's rich text editor).

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// The features currently enabled on an editor.
    /// </summary>
    public class FeatureSet
    {
        public Features Value { get; set; } = Features.EditText | Features.DragText;

        public bool HasFeature(Features feature) => (Value & feature) == feature;

        /// <summary>
        /// Disables the given features.
        /// </summary>
        public void Exclusive(params Features[] features)
        {
            foreach (var feature in features)
            {
                Value &= ~feature;
            }
        }
    }
}
