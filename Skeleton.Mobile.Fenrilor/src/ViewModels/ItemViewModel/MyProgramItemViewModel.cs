/*
 * Two row view models for screenings in the user's program, both built on
 * AbsMyProgramItemViewModel. The past variant passes null ticketing and false, where the upcoming
 * variant passes its ticketing and true. The upcoming variant adds navigate and buy commands and
 * builds its action list: navigate if shown, delete always, and buy or cancel only when ticketing
 * is visible. It rebuilds that list whenever icons refresh or background-work state changes.
 * Clicks raise NavigateClick or BuyClick, leaving the handling to the subscriber. Whether IsBought
 * is set chooses between the buy and cancel icon, color and title.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Skeleton.Mobile.Fenrilor.Modules.Ticketing;
using Skeleton.Mobile.Framework.Tools.DateAndTime;
using Skeleton.Mobile.Fenrilor.ViewModels.Abstract;
using Xamarin.Forms;
using Skeleton.Mobile.Fenrilor.Models;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    class MyProgramPastItemViewModel : AbsMyProgramItemViewModel
    {
        public MyProgramPastItemViewModel(Screening item, FenrilorItem fenrilorItem, bool isInMixedSchedule = false)
            :base(item, fenrilorItem, null, false, isInMixedSchedule)
        {  }
    }

    class MyProgramUpcomingItemViewModel : AbsMyProgramItemViewModel
    {

        public ICommand NavigateCommand { get; private set; }
        public ICommand BuyCommand { get; private set; }

        public MyProgramUpcomingItemViewModel(Screening item, FenrilorItem fenrilorItem, ITicketing ticketing, bool isInMixedSchedule = false)
            : base(item, fenrilorItem, ticketing, true, isInMixedSchedule)
        {
            // The command parameter is passed on as the event argument, while the event's sender
            // is always this instance.
            NavigateCommand = new Command<MyProgramUpcomingItemViewModel>(OnNavigateClick);
            BuyCommand = new Command<MyProgramUpcomingItemViewModel>(screening => OnBuyClick(screening));
        }

        /// <summary>
        /// A new list is assigned each time rather than the old one being modified, so bindings see
        /// a changed reference.
        /// </summary>
        protected override void CreateItemActions()
        {
            List<ItemAction> itemActions = new List<ItemAction>();

            if (ShowNavigateIcon)
            {
                itemActions.Add(new ItemAction()
                {
                    Icon = (string)Application.Current.Resources["NavigateIcon"],
                    FontFamily = (string)Application.Current.Resources["FontAwesomeSolid"],
                    ClickedAction = () => OnNavigateClick(this),
                    Title = "Action_Navigation".LocalizeResx(),
                });
            }

            itemActions.Add(new ItemAction()
            {
                Icon = (string)Application.Current.Resources["DeleteIcon"],
                IconColor = (Color)Application.Current.Resources["RemoveActionColor"],
                Title = "Action_Delete".LocalizeResx(),
                FontFamily = (string)Application.Current.Resources["FontAwesomeSolid"],
                ClickedAction = async () => await DeleteClicked(),
                IsInBackgroundWorking = IsInBackgroundWorking
            });

            if (IsTicketingVisible)
            {
                itemActions.Add(new ItemAction()
                {
                    Icon = TicketingIcon,
                    IconColor = TicketingColor,
                    Title = TicketingTitle,
                    FontFamily = (string)Application.Current.Resources["FontAwesomeSolid"],
                    ClickedAction = () => OnBuyClick(this)
                });
            }

            ItemActions = itemActions;
        }

        public override void RefreshIcon()
        {
            base.RefreshIcon();
            // The list is rebuilt after the base refresh, so the new actions read any state the
            // base just updated.
            CreateItemActions();
        }

        protected override void IsInBackgroundWorkingChanged()
        {
            base.IsInBackgroundWorkingChanged();
            // Goes through RefreshIcon, which ends by calling CreateItemActions, so the delete
            // action picks up the new working flag.
            RefreshIcon();
        }

        public event EventHandler<MyProgramUpcomingItemViewModel> NavigateClick;
        private void OnNavigateClick(MyProgramUpcomingItemViewModel item)
        {
            NavigateClick?.Invoke(this, item);
        }

        public event EventHandler<MyProgramUpcomingItemViewModel> BuyClick;
        private void OnBuyClick(MyProgramUpcomingItemViewModel item)
        {
            BuyClick?.Invoke(this, item);
        }

        public bool HasTicketing
        {
            // All three conditions must hold. A provider that is missing, disabled or without an
            // id hides the ticketing action.
            get => Ticketing != null && Ticketing.IsTicketingEnabled && Ticketing.TicketingId != null;
        }

        /// <summary>
        /// Ticketing is shown only for upcoming screenings, so a past screening never shows buy or
        /// cancel even when ticketing is available.
        /// </summary>
        public override bool IsTicketingVisible => HasTicketing && IsUpcoming;

        public string TicketingIcon
        {
            get
            {
                if (!IsBought)
                    return Application.Current.Resources["BuyIcon"].ToString();
                else
                    return Application.Current.Resources["CancelBuyIcon"].ToString();
            }
        }

        public Color TicketingColor
        {
            get
            {
                // Color.Default leaves the icon its normal color for the buy action. Only
                // cancellation uses the remove-action color.
                if (!IsBought)
                    return Color.Default;
                else
                    return ((Color)Application.Current.Resources["RemoveActionColor"]);
            }
        }

        public string TicketingTitle
        {
            get
            {
                if (!IsBought)
                    return "Action_Buy".LocalizeResx();
                else
                    return "Action_CancelBuy".LocalizeResx();
            }
        }
    }
}
