/*
 * Hotel stay list screen: the constructor creates a HotelStayListViewModel and binds it as the
 * page context. OnPageLoaded has it load data after the base page load. RefreshNotes messages from
 * note view models are passed on to it.
 */
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Views
{
	public partial class HotelStayListPage : Skeleton.Mobile.Fenrilor.Views.Abstract.FenrilorPage
	{
		/// <summary>
		/// Holds the same instance assigned to BindingContext. OnPageLoaded uses this field, but
		/// RefreshNotes reads BindingContext instead.
		/// </summary>
		HotelStayListViewModel viewModel;
		public HotelStayListPage()
		{
			InitializeComponent();
			viewModel = new HotelStayListViewModel();
			BindingContext = viewModel;
			Title = "HotelStayList_Title".LocalizeResx();
		}

		public override async Task OnPageLoaded()
		{
			await base.OnPageLoaded();
			await viewModel.LoadData();
			await Task.Yield();
			SetBackgroundWorking(true);
			SetBackgroundWorking(false);

		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			MessagingCenter.Instance.Unsubscribe<ViewModels.AbsNotedViewModel>(this, "RefreshNotes");
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			MessagingCenter.Instance.Subscribe<ViewModels.AbsNotedViewModel>(this, "RefreshNotes", RefreshNotes);
		}

		private void RefreshNotes(ViewModels.AbsNotedViewModel obj)
		{
			// The type check skips the refresh if BindingContext has since been replaced by
			// something other than a HotelStayListViewModel.
			if (this.BindingContext is HotelStayListViewModel hotelStayViewModel)
			{
				hotelStayViewModel.RefreshNotes();
			}
		}
	}
}
