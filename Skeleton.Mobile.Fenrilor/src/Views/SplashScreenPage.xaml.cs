/*
 * Shows the loading screen. The constructor hides the navigation bar, sends environment and
 * language to analytics, binds a SplashScreenViewModel built from the deep-link data and the
 * page's navigation, and applies the ad background colour when one is configured. Each time the
 * page appears it awaits the view model's CheckData. The ad image is resized to fill the root grid
 * whenever the grid changes size, and leaving the page triggers a garbage collection.
 */
namespace Skeleton.Mobile.Fenrilor.Views
{
    using Skeleton.Mobile.Fenrilor.Backend.Configuration;
    using Skeleton.Mobile.Fenrilor.DependencyServices;
    using Skeleton.Mobile.Fenrilor.Tools;
    using Skeleton.Mobile.Fenrilor.ViewModels;
    using Skeleton.Mobile.Fenrilor.Views.Abstract;
    using Skeleton.Mobile.Framework.Device;
    using System;
    using System.Threading.Tasks;
    using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	/// <summary>
	/// Page displayed when app is loading.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashScreenPage : FenrilorPage
	{
		private SplashScreenViewModel viewModel;

		/// <summary>
		/// Instantiates a Splash page.
		/// </summary>
		/// <param name="navigationData">Navigation data in case of deep link.</param>
		public SplashScreenPage(NavigationBundle navigationData)
		{
			this.InitializeComponent();

			NavigationPage.SetHasNavigationBar(this, false);

			this.SendAnalyticsInfo();

			this.viewModel = new SplashScreenViewModel(navigationData, this.Navigation);

			this.BindingContext = this.viewModel;

			// Both checks are needed because the colour is turned into a string and parsed as hex,
			// and calling ToString on a null value would throw.
			if (BackendConfigurationFactory.ShowAd && BackendConfigurationFactory.AdBackgroundColor != null)
			{
				this.BackgroundColor = Color.FromHex(BackendConfigurationFactory.AdBackgroundColor.ToString());
			}

			this.RootGrid.SizeChanged += this.RootGrid_SizeChanged;
		}

		private void SendAnalyticsInfo()
		{
			var analytics = DependencyService.Get<IFirebaseAnalyticsService>();
			analytics?.SetUserProperty("Environment", new FenrilorConfigurationFactory().RunningEnvironment);
			var language = Skeleton.Mobile.Framework.Device.Device.Instance.LanguageManager.GetApplicationLanguage();

			// The environment property has already been sent through the null-conditional call
			// above, but the language is sent only when the service exists.
			if (analytics == null)
			{
				return;
			}

			analytics.SetUserProperty("LanguageCode", language.Name);
		}

		private void RootGrid_SizeChanged(object sender, EventArgs e)
		{
			this.AdImage.WidthRequest = this.RootGrid.Width;
			this.AdImage.HeightRequest = this.RootGrid.Height;

			// Forces the new size requests to take effect immediately.
			this.ForceLayout();
		}

        /// <summary>
        /// Launch on appearing event.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await this.viewModel.CheckData();
        }

		/// <summary>
		/// Launch when page is unloaded.
		/// </summary>
		protected override async void OnDisappearing()
		{
			base.OnDisappearing();
			// Yielding returns control to the caller first, so the collection runs later as a
			// continuation.
			await Task.Yield();
			GC.Collect();
		}
	}
}
