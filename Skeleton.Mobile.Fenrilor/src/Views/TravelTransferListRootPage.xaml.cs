/*
 * Builds a tabbed page whose tabs depend on permissions held by its view model.
 * CreateLoadingViewModel creates and stores the view model, and GetPages later reads that stored
 * instance to add a travel list tab, a transfer list tab, both or neither.
 */
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Interfaces;
using Skeleton.Mobile.Framework.Controls.Forms.Pages.TabPageLoading;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TravelTransferListRootPage : AbsLoadingTabPage, IdPage
    {
        /// <summary>
        /// Assigned only in CreateLoadingViewModel. GetPages dereferences it, so that method must
        /// run first.
        /// </summary>
        private TravelTransferListRootViewModel viewModel;
        public int? PageId { get; set; }

        public TravelTransferListRootPage()
        {
            InitializeComponent();

            // On Android the tab bar takes its colours from the application's shared resources,
            // while other platforms keep their defaults.
            if (Device.RuntimePlatform == Device.Android)
            {
                BarBackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
                BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            }
        }

        public override void OnDataLoaded()
        {
            
        }

        protected override CancellationViewModel CreateLoadingViewModel()
        {
            viewModel = new TravelTransferListRootViewModel();

            return viewModel;
        }

        protected override List<Page> GetPages()
        {
            var pages = new List<Page>();
            // Each tab is added only if its permission flag is set, always in the order travel
            // then transfer. With neither flag set, the returned list is empty.
            if (viewModel.TravelPermission)
            {
                var page = new TravelListPage
                {
                    BindingContext = viewModel.TravelListViewModel,
                    Title = "TravelList_Title".LocalizeResx()
                };
                // Tab icons are set only on iOS.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    page.Icon = "ic_travel.png";
                }
                pages.Add(page);
            }
            if (viewModel.TransferPermission)
            {
                var page = new TransferListPage
                {
                    BindingContext = viewModel.TransferListViewModel,
                    Title = "TransferList_Title".LocalizeResx()
                };
                if (Device.RuntimePlatform == Device.iOS)
                {
                    page.Icon = "ic_transfer.png";
                }
                pages.Add(page);
            }
            return pages;
        }
    }
}
