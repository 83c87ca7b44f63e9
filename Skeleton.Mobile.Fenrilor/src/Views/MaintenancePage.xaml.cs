/*
 * Code-behind for a page that builds its view model from the configuration factory, binds the page
 * to it, and has it load data each time the page appears.
 */
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Inputs;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Skeleton.Mobile.Framework.Data.Configuration;

namespace Skeleton.Mobile.Fenrilor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MaintenancePage : FenrilorPage
	{
		MaintenancePageViewModel viewModel;

		public MaintenancePage(AbsConfigurationFactory configuration) 
		{
			InitializeComponent();

			viewModel = new MaintenancePageViewModel(configuration);
			BindingContext = viewModel;
		}

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so returning to the page reloads its data.
            await viewModel.LoadData();
        }
    }

	
}
