/*
 * Shows the details of one event item. The constructor sizes the image to 16:9 of the display's
 * shorter side, binds the page to a detail view model built from the item, and logs an analytics
 * event. On the image's first size change it waits 100 ms, then slides the parallax body's top
 * margin down to the image height.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Backend.Models;

namespace Skeleton.Mobile.Fenrilor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MyEventDetailPage : Skeleton.Mobile.Fenrilor.Views.Abstract.FenrilorPage
	{
		MyEventDetailViewModel viewModel;
		bool animationDone = false;
		private double imageHeight;

		public MyEventDetailPage(MyEventItemViewModel itemViewModel, string title)
		{
			// For a 360 dp shorter side this gives 360 * 9 / 16 = 202.5 dp.
			imageHeight = GetShorterDisplayDimensionDp() * 9 / 16;

			InitializeComponent();
			MyEventImage.HeightRequest = imageHeight;
			viewModel = new MyEventDetailViewModel(itemViewModel);
			Title = title;
			BindingContext = viewModel;

			MyEventImage.SizeChanged += PublicEventImage_SizeChanged;
			// The null-conditional call skips logging when no analytics service is registered.
			DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("DetailPageOpened", new Dictionary<string, string>
			{
				{ FirebaseAnalyticsParameterName.ModuleType, MenuItemType.Profile.ToString() },
				{ FirebaseAnalyticsParameterName.ItemId, itemViewModel.Id.ToString() }
			});
		}

		private async void PublicEventImage_SizeChanged(object sender, EventArgs e)
		{
			// The flag lets the animation start on the first size change only.
			if (!animationDone)
			{
				await Task.Delay(100);
				// The margin animates from 0 to imageHeight over 1000 ms, with a 16 ms frame
				// interval.
				new Animation(d => MainParallax.BodyMarginTop = d, 0, imageHeight, Easing.CubicInOut).Commit(this, "MarginAnimation", 16, 1000);
				animationDone = true;
			}
		}

	}
}
