/*
 * Code-behind for the overview screen: it binds a new OverviewViewModel, loads the page when shown
 * and its data once the page has loaded, and sends tapped news items to detail navigation.
 * Banner-resize and program-change handlers are attached in OnAppearing and detached in
 * OnDisappearing, so each visit adds them once.
 */
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OverviewPage : FenrilorPage
	{
		OverviewViewModel viewModel;
		private bool initApp;
		/// <summary>
		/// Set after the first banner resize so the margin animation runs once per page instance.
		/// </summary>
		private bool animationDone;

		public OverviewPage()
		{
			initApp = true;
			InitializeComponent();
			InitExpanderTemplates();
			viewModel = new OverviewViewModel();
			BindingContext = viewModel;
			SetBackgroundWorking(true);
		}

		public OverviewPage(bool initApp = true)
		{
			this.initApp = initApp;
			InitializeComponent();
			InitExpanderTemplates();
			viewModel = new OverviewViewModel();
			BindingContext = viewModel;
		}


		protected override void OnAppearing()
		{
			base.OnAppearing();
			viewModel.LoadPage();

			this.BannerImage.SizeChanged +=Banner_SizeChanged;
			viewModel.MyProgramItemChaged += RefreshLayoutSize;
			
			// Notes-refresh messages are handled only while the page is hidden, between
			// OnDisappearing and the next OnAppearing.
			Xamarin.Forms.MessagingCenter.Instance.Unsubscribe<AbsNotedViewModel>(this, "RefreshNotes");
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			this.BannerImage.SizeChanged -=Banner_SizeChanged;
			viewModel.MyProgramItemChaged -= RefreshLayoutSize;
			Xamarin.Forms.MessagingCenter.Instance.Subscribe<AbsNotedViewModel>(this, "RefreshNotes", RefreshNotes);
		}

		private void RefreshNotes(AbsNotedViewModel obj)
		{
			if (BindingContext is OverviewViewModel)
			{
				(BindingContext as OverviewViewModel).RefreshNotes();
			}
			
		}

		private async void Banner_SizeChanged(object sender, EventArgs e)
		{
			if (!animationDone)
			{
				await Task.Delay(100);

                // Slides the body margin from 0 to the banner height over 1000 ms in 16 ms frames;
                // a 200-unit banner pushes the body down 200.
                new Animation(d => { this.MainParallax.BodyMarginTop = d; }, 0, BannerImage.Height, Easing.CubicInOut).Commit(this, "MarginAnimation", 16, 1000);
				animationDone = true;
			}



		}

		public override async Task OnPageLoaded()
		{
			await base.OnPageLoaded();

			await viewModel.LoadData();
		}


		private void RefreshLayoutSize(object sender, EventArgs args)
		{
			// A change to the program items alters the expander's content height, so its size is
			// recomputed.
			MyProgramExpander.ForceUpdateSize();
		}
		private async void NewsItemTapped(object sender, EventArgs e)
		{
			Xamarin.Forms.TappedEventArgs tapArgs = e as Xamarin.Forms.TappedEventArgs;

			// Taps without tap arguments or without a news-item parameter are ignored.
			if (tapArgs != null)
			{
				NewsItemViewModel newsItem = tapArgs.Parameter as NewsItemViewModel;
				if (newsItem != null)
				{
					await viewModel.GoToDetail(newsItem.CustomPageId, newsItem.Title);
				}
			}
		}
	}
}
