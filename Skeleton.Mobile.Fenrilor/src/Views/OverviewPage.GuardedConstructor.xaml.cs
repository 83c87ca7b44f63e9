/*
 * Builds the page's XAML-defined controls in the constructor, catching any exception from loading
 * the markup and passing it to ExceptionTools.Show, so construction does not throw.
 */
using CarouselView.FormsPlugin.Abstractions;
using Skeleton.Mobile.Fenrilor.Core;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using System;
using Skeleton.Mobile.Fenrilor.Locale.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Skeleton.Mobile.Fenrilor.Core.Backend;
using Skeleton.Mobile.Fenrilor.Core.Tools;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewPage : FenrilorPage
    {
        public OverviewPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                // Since the exception is handled here, callers still receive a page object even
                // when InitializeComponent stopped partway and some controls were not created.
                ExceptionTools.Show(e);
            }
        }
    }
}
