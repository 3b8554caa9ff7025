/*
 * Collects property values for a Style targeting T in a dictionary keyed by DependencyProperty,
 * then turns them into a Style with one Setter per entry. Assigning a property again overwrites
 * its earlier value, and the implicit conversion builds a new Style on every use.
 */
using System.Collections.Generic;
using System.Windows;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Features.Xaml
{
    public class StyleBuilder<T> where T : DependencyObject
    {
        private readonly Dictionary<DependencyProperty, StyleValue> _setters =
            new Dictionary<DependencyProperty, StyleValue>();

        public StyleBuilder()
        {
            this.Key = null;
        }

        public StyleBuilder(string key)
        {
            this.Key = key;
        }

        [CanBeNull]
        public string Key { get; }

        [NotNull]
        public System.Type TargetType => typeof(T);

        public StyleValue this[DependencyProperty property]
        {
            // Reading a property that was never assigned throws KeyNotFoundException.
            [NotNull]
            get => this._setters[property];
            // Assigning null stores StyleValue.Null, so the property still gets a Setter, with a
            // null value.
            [CanBeNull]
            set => this._setters[property] = value ?? StyleValue.Null;
        }

        public Style ToStyle()
        {
            Style style = new Style(typeof(T));

            foreach (var setter in this._setters)
            {
                style.Setters.Add(new Setter(setter.Key, setter.Value?.Value));
            }

            return style;
        }

        public static implicit operator Style(StyleBuilder<T> builder) => builder.ToStyle();
    }
}
