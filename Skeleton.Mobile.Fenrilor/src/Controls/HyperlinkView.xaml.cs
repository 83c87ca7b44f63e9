/*
 * Shows a tappable link whose target is the view's BindingContext read as a string, and opens that
 * target with the platform's URI handler when tapped. TextColor passes straight through to the
 * inner Label.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HyperlinkView : ContentView
    {
        #region ==================================== CONSTRUCTORS ====================================

        public HyperlinkView()
        {
            InitializeComponent();
        }

        #endregion

        #region ======================================= METHODS ======================================

        private void Link_OnTapped(object sender, EventArgs e)
        {
            // A BindingContext that is not a string becomes null here, so tapping does nothing, as
            // it does for an empty string.
            var link = this.BindingContext as string;

            if (!String.IsNullOrEmpty(link))
                Device.OpenUri(new Uri(link));
        }

        #endregion

        #region ==================================== PROPERTIES ======================================

        public Color TextColor
        {
            get { return Label.TextColor; }
            set { Label.TextColor = value; }
        }

        #endregion
    }
}
