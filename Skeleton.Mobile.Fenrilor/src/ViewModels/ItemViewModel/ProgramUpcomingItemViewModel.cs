/*
 * Builds the view model for one upcoming screening in a program list, with a ticketing lookup and
 * a row of tappable item actions. Instances come only from the async factory, because the
 * ticketing object must be awaited before the private constructor can pass it to the base class.
 * The constructor wires the commands and then builds ItemActions from the current state. Each
 * action copies icon, title and colour when it is created. For that reason RefreshIcon and
 * background-work changes rebuild the whole list. Buy and navigate taps are handed to whoever
 * subscribes to BuyClick or NavigateClick.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Fenrilor.Modules.Ticketing;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Framework.Controls.Forms.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    class ProgramUpcomingItemViewModel : AbsProgramItemViewModel
    {
        public static async Task<ProgramUpcomingItemViewModel> CreateProgramUpcomingItemViewModel(Screening item, FenrilorItem fenrilorItem, bool isInMixedSchedule = false)
        {
            ITicketing ticketing = await TicketingFactory.GetTicketing(item, null);

            return new ProgramUpcomingItemViewModel(item, fenrilorItem, ticketing, isInMixedSchedule);
        }

        /// <summary>
        /// The upcoming variant passes the resolved ticketing and true where the past variant
        /// passes null and false.
        /// </summary>
        private ProgramUpcomingItemViewModel(Screening item, FenrilorItem fenrilorItem, ITicketing ticketing, bool isInMixedSchedule) : base(item, fenrilorItem, ticketing, true, isInMixedSchedule)
        {

            MyProgramCommand = new SafetyCommand(async () => {
                await MyProgramClicked();
            });
            // The command parameter is forwarded as the event item, and the sender is always this
            // instance.
            BuyCommand = new Command<ProgramUpcomingItemViewModel>((screening) =>
            {
                OnBuyClick(screening);
            });
            // Runs last so the base class has already set up the model and ticketing that the
            // visibility checks read.
            CreateItemActions();
        }


        /// <summary>
        /// Adds actions in a fixed order: navigate, then add or remove from the program, then buy
        /// or cancel. Any that fail their visibility check are left out, so the list can be empty.
        /// </summary>
        private void CreateItemActions()
        {
            List<ItemAction> actions = new List<ItemAction>();
            if (ShowNavigateIcon)
            {

                actions.Add(new ItemAction()
                {
                    Icon = (string)Application.Current.Resources["NavigateIcon"],
                    FontFamily = (string)Application.Current.Resources["FontAwesomeSolid"],
                    ClickedAction = () => { OnNavigateClick(this); },
                    Title = Strings.Action_Navigation.LocalizeResx()
                });
            }

            if (IsMyProgramVisible)
            {
                actions.Add(new ItemAction()
                {
                    Icon = Icon,
                    Title = MyProgramTitle,
                    IconColor = IconColor,
                    FontFamily = (string)Application.Current.Resources["FontAwesomeRegular"],
                    ClickedAction = async () => { await MyProgramClicked(); },
                    IsInBackgroundWorking = IsInBackgroundWorking
                });
            }

            if (IsTicketingVisible)
            {
                actions.Add(new ItemAction()
                {
                    Icon = TicketingIcon,
                    IconColor = TicketingColor,
                    Title = TicketingTitle,
                    FontFamily = (string)Application.Current.Resources["FontAwesomeSolid"],
                    ClickedAction = () => { OnBuyClick(this); }
                });
            }
            // Assigns a new list instead of changing the old one, so the setter's change
            // notification tells bound views to rebuild.
            ItemActions = actions;
        }

        /// <summary>
        /// The action items hold copied values, so they are rebuilt after the base refresh to pick
        /// up the new icon, title and colour state.
        /// </summary>
        public override void RefreshIcon()
        {
            base.RefreshIcon();
            CreateItemActions();
        }

        protected override void IsInBackgroundWorkingChanged()
        {
            base.IsInBackgroundWorkingChanged();
            // IsInBackgroundWorking is copied into the program action, so a change to it needs a
            // full rebuild.
            RefreshIcon();
        }

        private List<ItemAction> itemActions;

        public List<ItemAction> ItemActions
        {
            get { return itemActions; }
            set { itemActions = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Depends only on model.IsInMyProgram: not in the program gives the add icon, otherwise
        /// the remove icon.
        /// </summary>
        public string Icon
        {
            get
            {
                if (!model.IsInMyProgram)
                {
                    return Application.Current.Resources["AddScreeningIcon"].ToString();
                }

                return Application.Current.Resources["RemoveScreeningIcon"].ToString();
            }
        }

        public Color IconColor
        {
            get
            {
                if (!model.IsInMyProgram)
                {
                    return Color.Default;
                }

                return (Color)Application.Current.Resources["RemoveActionColor"];
            }
        }

        public string MyProgramTitle
        {
            get
            {
                if (!model.IsInMyProgram)
                {
                    return Fenrilor.Strings.Action_AddToCalendar.LocalizeResx();
                }

                return Fenrilor.Strings.Action_RemoveFromCalendar.LocalizeResx();
            }
        }

        /// <summary>
        /// True only when the ticketing exists, is enabled and has a non-null TicketingId. A
        /// missing ticketing object gives false rather than throwing.
        /// </summary>
        public bool HasTicketing
        {
            get
            {
                if (Ticketing != null && Ticketing.IsTicketingEnabled)
                {
                    return Ticketing.TicketingId != null;
                }
                return false;
            }
        }

        /// <summary>
        /// Once a screening is bought, the add or remove program action is hidden.
        /// </summary>
        public bool IsMyProgramVisible { get { return IsNotBought; } }

        public bool IsTicketingVisible { get { return HasTicketing; } }

        public string TicketingIcon
        {
            get
            {
                if (!IsBought)
                {
                    return Application.Current.Resources["BuyIcon"].ToString();
                }

                return Application.Current.Resources["CancelBuyIcon"].ToString();
            }
        }

        public Color TicketingColor
        {
            get
            {
                if (!IsBought)
                {
                    return Color.Default;
                }

                return (Color)Application.Current.Resources["RemoveActionColor"];
            }
        }

        public string TicketingTitle
        {
            get
            {
                if (!IsBought)
                {
                    return Strings.Action_Buy.LocalizeResx();
                }

                return Strings.Action_CancelBuy.LocalizeResx();
            }
        }

        /// <summary>
        /// The null-conditional makes a missing venue model count the same as a missing location,
        /// so either hides the navigate action.
        /// </summary>
        public bool ShowNavigateIcon
        {
            get
            {
                return model.VenueModel?.Location != null;
            }
        }

        public ICommand BuyCommand { get; private set; }

        public event EventHandler<ProgramUpcomingItemViewModel> BuyClick;


        void OnBuyClick(ProgramUpcomingItemViewModel item)
        {
            BuyClick?.Invoke(this, item);
        }

        public ICommand MyProgramCommand { get; set; }

        /// <summary>
        /// Toggles membership. Removal is refused for a logged-in user whose permissions list this
        /// item's Id as non-removable. In that case a toast is shown and nothing changes.
        /// </summary>
        async Task MyProgramClicked()
        {

            if (model.IsInMyProgram)
            {
                if (UserManager.Instance.IsLoggedIn)
                {
                    // A null permissions object or a null list skips the check, so removal goes
                    // ahead.
                    if (UserManager.Instance.CurrentUser.Permissions?.AccountNonRemovableItems != null && UserManager.Instance.CurrentUser.Permissions.AccountNonRemovableItems.Where(a => a.Id == Id).Count() > 0)
                    {
                        ToastNotification.Notify(Strings.CannotRemoveFromSchedule.LocalizeResx());
                        return;
                    }
                }

                // The callback raises a change for Icon only. The action list is rebuilt through
                // RefreshIcon, not here.
                await this.RemoveFromMyProgram(model, () => { OnPropertyChanged(nameof(Icon)); });
            }
            else
            {
                // The cast to IScheduleItemViewModel selects that interface's AddToMyProgram for
                // the add path.
                await ((IScheduleItemViewModel)this).AddToMyProgram(model, () => { OnPropertyChanged(nameof(Icon)); });
            }
        }
        public event EventHandler<ProgramUpcomingItemViewModel> NavigateClick;


        /// <summary>
        /// Unlike BuyClick, this is only raised from the navigate item action, with this instance
        /// as both sender and item.
        /// </summary>
        void OnNavigateClick(ProgramUpcomingItemViewModel item)
        {
            NavigateClick?.Invoke(this, item);
        }
    }
}
