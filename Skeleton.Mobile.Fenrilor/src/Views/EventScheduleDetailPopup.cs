/*
 * A toolkit Popup whose content is loaded from its XAML. Its only code-behind logic is the close
 * handler, which swaps the first child of BindableStackLayout for a narrow placeholder Frame
 * without dismissing the popup.
 */
using System;
using System.Linq;
using Fenrilor.Backend.Models.Request.Schedule;
using Skeleton.Mobile.Fenrilor.Common.Helper;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.CurrentUserSetting;
using Skeleton.Mobile.Fenrilor.Views.Modal;
using Skeleton.Mobile.Fenrilor.Views.Popups;
using Skeleton.Mobile.Framework.Controls.Forms.Pickers;
using Skeleton.Mobile.Framework.Controls.Forms.Pickers.Utility;
using Skeleton.Mobile.Framework.Error.Forms.Extension;
using Skeleton.Mobile.Framework.Logging;
using Skeleton.Mobile.Framework.Logic.ResultType;
using Skeleton.Mobile.Framework.Logic.Session;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Views
{
    public partial class EventScheduleDetailPopup : Popup
    {

        public EventScheduleDetailPopup()
        {
            // Creates the XAML-declared elements, including BindableStackLayout, which the close
            // handler relies on.
            InitializeComponent();
        }

        // Detail card close event that makes BindableStackLayout have only one visible child.
        private void DetailCardClose_Clicked(object sender, EventArgs e)
        {
            // Throws if the layout has no children, so the handler needs at least one child to be
            // present.
            BindableStackLayout.Children.RemoveAt(0); // Remove the first child from layout.
            // Putting a Frame 2 units wide back at index 0 keeps the child count and the positions
            // of later children unchanged.
            BindableStackLayout.Children.Insert(0, new Frame() { WidthRequest = 2 });
        }
    }
}
