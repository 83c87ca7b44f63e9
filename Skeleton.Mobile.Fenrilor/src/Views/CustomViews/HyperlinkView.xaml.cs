/*
 * Opens the URL held in the view's binding context when the link is tapped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HyperlinkView : ContentView
    {
        public HyperlinkView()
        {
            InitializeComponent();
        }

        private void Link_OnTapped(object sender, EventArgs e)
        {
            // A binding context that is not a string gives null here, so the tap does nothing.
            string url = BindingContext as string;

            if (!string.IsNullOrEmpty(url))
            {
                Device.OpenUri(new Uri(url));
            }
        }
    }
}
