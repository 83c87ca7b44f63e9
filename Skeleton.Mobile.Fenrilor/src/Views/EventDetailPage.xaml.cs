/*
 * Shows the details of one event by building an EventDetailViewModel from the given item and
 * binding the page to it. The constructor adds calendar and buy toolbar items from the page
 * resources, depending on flags in the view model. While the page is visible it listens to the
 * view model's property changes. It reports schedule-membership changes as MyScheduleStatusChanged
 * and keeps the buy item in step with ticketing visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Fenrilor.Views.CustomViews;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;

namespace Skeleton.Mobile.Fenrilor.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class EventDetailPage : FenrilorPage
  {
        /// <summary>
        /// Created once in the constructor and also set as BindingContext, so the bindings and the
        /// handlers below share the same instance.
        /// </summary>
        EventDetailViewModel viewModel;
        public event EventHandler MyScheduleStatusChanged;

        private void OnMyScheduleStatusChanged()
        {
            MyScheduleStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        public EventDetailPage(EventItemViewModel itemViewModel, string title)
        {
            InitializeComponent();
            this.viewModel = new EventDetailViewModel(itemViewModel);
            this.Title = title;
            this.TitleLabel.Text = title;
            this.BindingContext = viewModel;

            if (viewModel.HasCalendar)
            {
                this.ToolbarItems.Add((ToolbarItem)Resources["CalendarIcon"]);
            }

            if (viewModel.IsTicketingVisible)
            {
                this.ToolbarItems.Add((ToolbarItem)Resources["BuyIcon"]);
            }
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            (this.viewModel as ViewModel).PropertyChanged += ViewModel_PropertyChanged;
            // Handlers are detached while the page is hidden, so each appearance re-syncs the buy
            // item with the current ticketing flag.
            this.TicketingVisibilityChanged(viewModel.IsTicketingVisible);
        }

        private void ViewModel_PropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(EventDetailViewModel.IsInMySchedule))
            {
                this.OnMyScheduleStatusChanged();
            }

            if(e.PropertyName == nameof(EventDetailViewModel.IsTicketingVisible))
            {
                this.TicketingVisibilityChanged(viewModel.IsTicketingVisible);
            }
        }

        /// <summary>
        /// Detaching here pairs with the subscription in OnAppearing, so repeated appear and
        /// disappear cycles never stack duplicate handlers.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (this.viewModel as ViewModel).PropertyChanged -= ViewModel_PropertyChanged;
        }

        private void TicketingVisibilityChanged(bool isVisible)
        {
            // The Contains check stops duplicates: if ticketing is visible, the constructor has
            // already added BuyIcon, and the first OnAppearing then skips adding it.
            if (isVisible && !this.ToolbarItems.Contains((ToolbarItem)Resources["BuyIcon"]))
            {
                this.ToolbarItems.Add((ToolbarItem)Resources["BuyIcon"]);
            }
            else if(!isVisible)
            {
                // Remove just returns false when the item is absent, so hiding it twice does no
                // harm.
                this.ToolbarItems.Remove((ToolbarItem)Resources["BuyIcon"]);
            }
        }
  }
}
