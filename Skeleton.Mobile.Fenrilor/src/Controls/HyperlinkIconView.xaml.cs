/*
 * Shows a tappable view whose binding context is a link string; tapping opens that link through
 * the device, and LogoColor reads and writes the text color of the Label element.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HyperlinkIconView : ContentView
    {
        public HyperlinkIconView()
        {
            InitializeComponent();
        }

        private void Link_OnTapped(object sender, EventArgs e)
        {
            // Non-string or null binding contexts are ignored.
            if (BindingContext is string link)
            {
                if (!string.IsNullOrEmpty(link))
                {
                    // new Uri throws UriFormatException on relative or malformed text.
                    Device.OpenUri(new Uri(link));
                }
            }
        }

        /// <summary>
        /// Has no backing field, so it relies on InitializeComponent having created Label.
        /// </summary>
        public Color LogoColor { set => Label.TextColor = value; get => Label.TextColor; }
    }
}
