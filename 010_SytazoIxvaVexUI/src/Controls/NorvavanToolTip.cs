/*
 * Fills in a tooltip's keyboard shortcut by itself when none was given. On the first Loaded event
 * the control finds its window and a button: the AttachedElement if it is a Button, otherwise the
 * Button found by LogicalAncestor. It then searches the window's KeyBinding entries for one bound
 * to the button's command. If none matches, it maps that command through a DelegatedCommandBinding
 * to another command and searches again.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sytazo.Windows;
using Sytazo.Windows.Input;

namespace Sytazo.IxvaVex.UI.Controls
{
    public class NorvavanToolTip : Control
    {
        static NorvavanToolTip()
        {
            // Makes the control look up its default style keyed by its own type instead of
            // Control's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NorvavanToolTip), new FrameworkPropertyMetadata(typeof(NorvavanToolTip)));
        }

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", 
            typeof(string),
            typeof(NorvavanToolTip),
            new PropertyMetadata(default(string)));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(NorvavanToolTip),
            new PropertyMetadata(default(string)));

        public static readonly DependencyProperty GestureProperty = DependencyProperty.Register(
            "Gesture",
            typeof(KeyGesture),
            typeof(NorvavanToolTip),
            new PropertyMetadata(default(KeyGesture)));

        public static readonly DependencyProperty AttachedElementProperty = DependencyProperty.Register(
            "AttachedElement",
            typeof(FrameworkElement),
            typeof(NorvavanToolTip),
            new PropertyMetadata(default(FrameworkElement)));

        public string Title
        {
            get => (string) GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public KeyGesture Gesture
        {
            get => (KeyGesture) GetValue(GestureProperty);
            set => SetValue(GestureProperty, value);
        }

        public FrameworkElement AttachedElement
        {
            get => (FrameworkElement) GetValue(AttachedElementProperty);
            set => SetValue(AttachedElementProperty, value);
        }

        public NorvavanToolTip()
        {
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unhooks at once so the lookup runs only on the first load; a later reload does not
            // search again, so key bindings added to the window afterwards are not picked up.
            Loaded -= OnLoaded;
            // A Gesture set explicitly is kept and never replaced by the lookup.
            if (Gesture != null)
            {
                return;
            }

            var window = Window.GetWindow(this);
            if (window == null)
            {
                return;
            }

            // An AttachedElement that is not a Button falls back to the Button from
            // LogicalAncestor.
            var button = AttachedElement as Button ?? this.LogicalAncestor<Button>();
            if (button?.Command == null)
            {
                return;
            }

            var keyGesture = window.InputBindings.OfType<KeyBinding>()
                .FirstOrDefault(x => x.Command == button.Command)?.Gesture as KeyGesture;
            if (keyGesture != null)
            {
                Gesture = keyGesture;
                return;
            }

            // Second pass: a button bound to command X whose DelegatedCommandBinding maps X to Y
            // gets the gesture of the KeyBinding for Y.
            var command = window.CommandBindings.OfType<DelegatedCommandBinding>()
                .FirstOrDefault(x => x.DelegatedCommand == button.Command)?.Command;
            if (command == null)
            {
                return;
            }

            keyGesture = window.InputBindings.OfType<KeyBinding>().FirstOrDefault(x => x.Command == command)?.Gesture as KeyGesture;
            if (keyGesture != null)
            {
                Gesture = keyGesture;
                return;
            }
        }
    }
}
