/*
 * Adds a bindable BorderColor to the Forms entry; here the value is only stored in the bindable
 * property system, so setting it raises the usual change notifications and bindings can target it.
 */
using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Inputs
{
    /// <summary>
    /// Entry with a border of its own colour.
    /// </summary>
    public class Entry : Xamarin.Forms.Entry
    {
        /// <summary>
        /// Until something sets or binds BorderColor, reading it returns Color.Default.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Entry), Color.Default);

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }
    }
}
