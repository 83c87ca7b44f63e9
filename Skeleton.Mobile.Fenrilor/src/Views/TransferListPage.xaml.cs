/*
 * A transfer list page that, while hidden, listens for "RefreshNotes" messages sent by
 * AbsNotedViewModel instances and asks its TransferListViewModel to reload notes, then stops
 * listening once it appears again.
 */
using Skeleton.Mobile.Fenrilor.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferListPage : Abstract.FenrilorPage
    {
		public TransferListPage ()
		{
			InitializeComponent ();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Instance.Unsubscribe<AbsNotedViewModel>(this, "RefreshNotes");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Keyed to this page, so the matching Unsubscribe in OnAppearing removes it.
            MessagingCenter.Instance.Subscribe<AbsNotedViewModel>(this, "RefreshNotes", RefreshNotes);
        }

        private void RefreshNotes(AbsNotedViewModel obj)
        {
            // A null or other BindingContext makes the message a no-op.
            if (BindingContext is TransferListViewModel vm)
            {
                vm.RefreshNotes();
            }
        }
    }
}
