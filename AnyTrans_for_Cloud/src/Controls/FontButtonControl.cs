using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AnyTrans_for_Cloud.Controls
{
    /// <summary>
    /// Flat text button; shows ButtonText
    /// </summary>
    public class FontButtonControl : Button
    {
        /// <summary>
        /// Defaults to an empty string, so a new button shows no text.
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(
            "ButtonText", typeof(string), typeof(FontButtonControl), new PropertyMetadata(""));

        public FontButtonControl()
        {
            // Content follows ButtonText. Setting Content directly replaces this binding, after
            // which ButtonText no longer shows.
            SetBinding(ContentProperty, new Binding("ButtonText") { Source = this });
        }

        /// <summary>
        /// Text of the button
        /// </summary>
        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }
    }
}
