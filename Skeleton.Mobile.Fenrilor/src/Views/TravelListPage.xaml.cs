/*
 * The travel list page listens for "RefreshNotes" messages only while it is hidden, and on each
 * one asks its list view model to reload notes.
 */
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using System;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Views
{
    public partial class TravelListPage : FenrilorPage
    {
        public TravelListPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Showing the page ends the subscription, so no refresh runs while it is visible.
            MessagingCenter.Instance.Unsubscribe<AbsNotedViewModel>(this, "RefreshNotes");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Messages from any AbsNotedViewModel sender reach RefreshNotes until the page
            // reappears.
            MessagingCenter.Instance.Subscribe<AbsNotedViewModel>(this, "RefreshNotes", RefreshNotes);
        }

        private void RefreshNotes(AbsNotedViewModel obj)
        {
            // Any other binding context makes the message a no-op.
            var vm = BindingContext as TravelListViewModel;

            if (vm != null)
            {
                vm.RefreshNotes();
            }
        }
    }
}
