/*
 * Code-behind for a page where the user writes a subject and message to a person. The constructor
 * builds a view model for that person and binds it to the page. On view load, Android entries get
 * an extra left margin from the ITextWidth service, and both inputs get full keyboards. Pressing
 * return in the subject moves focus to the message. After the page loads, text and placeholder
 * colors come from an app-wide resource.
 */
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhoIsHereMessagePage : FenrilorPage
    {
        #region Variables

        private ViewModels.WhoIsHereMessageViewModel viewModel;

        #endregion

        /// <summary>
        /// Creates a new Instance of the WhoIsHereMessagePage
        /// </summary>
        /// <param name="personHere">The PersonHere you want to write a message to</param>
        public WhoIsHereMessagePage(Backend.Models.PersonHere personHere)
        {
            // Must run first so that SubjectEntry and MessageEditor exist before the later methods
            // use them.
            InitializeComponent();

            viewModel = new ViewModels.WhoIsHereMessageViewModel(personHere);
            BindingContext = viewModel;
        }

        protected override void OnViewLoad(double width, double height, Framework.Controls.Forms.Pages.OrientationMode orientation)
        {
            base.OnViewLoad(width, height, orientation);

            if (Device.RuntimePlatform == Device.Android)
            {
                // The margin comes from the platform service and is applied to the left side only.
                double additionalEntryMargin = Xamarin.Forms.DependencyService.Get<ITextWidth>().GetEntryMargin();
                SubjectEntry.Margin = new Thickness(additionalEntryMargin, 0, 0, 0);
                MessageEditor.Margin = new Thickness(additionalEntryMargin, 0, 0, 0);
            }

            // KeyboardFlags.All turns on capitalization, spellcheck and suggestions.
            SubjectEntry.Keyboard = Keyboard.Create(KeyboardFlags.All);
            MessageEditor.Keyboard = Keyboard.Create(KeyboardFlags.All);

            SubjectEntry.Completed += SubjectEntry_Completed;
        }

        public override async System.Threading.Tasks.Task OnPageLoaded()
        {
            await base.OnPageLoaded();

            SubjectEntry.TextColor = (Color)Application.Current.Resources["PrimaryBackgroundTextColor"];
            // MultiplyAlpha(0.5) halves the resource color's alpha, so an opaque color shows at
            // 50% for the placeholder.
            SubjectEntry.PlaceholderColor = ((Color)Application.Current.Resources["PrimaryBackgroundTextColor"]).MultiplyAlpha(0.5);
            MessageEditor.TextColor = (Color)Application.Current.Resources["PrimaryBackgroundTextColor"];
            MessageEditor.PlaceholderColor = ((Color)Application.Current.Resources["PrimaryBackgroundTextColor"]).MultiplyAlpha(0.5);
        }

        private void SubjectEntry_Completed(object sender, EventArgs e)
        {
            MessageEditor.Focus();
        }
    }
}
