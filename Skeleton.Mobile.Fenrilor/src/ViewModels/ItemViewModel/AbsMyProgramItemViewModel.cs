/*
 * Schedule screening item that adds a row of actions, by default only delete, to the programme
 * item view model. The constructor builds the actions, deleting checks the account's permissions
 * and a bought ticket before removing the screening from the schedule, and ItemDeleted tells the
 * owning list once the removal has happened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Fenrilor.Modules.Ticketing;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    /// <summary>
    /// A screening of the personal schedule; upcoming and past ones can both be deleted from it.
    /// </summary>
    abstract class AbsMyProgramItemViewModel : AbsProgramItemViewModel
    {
        private List<ItemAction> itemActions;

        protected AbsMyProgramItemViewModel(Screening item, FenrilorItem fenrilorItem, ITicketing ticketing, bool isUpcoming, bool isInMixedSchedule)
            : base(item, fenrilorItem, ticketing, isUpcoming, isInMixedSchedule)
        {
            // A virtual call from the constructor: an override runs before the derived constructor
            // body, so it must not rely on fields that body sets.
            CreateItemActions();
        }

        public event EventHandler<IScheduleItemViewModel> ItemDeleted;

        public List<ItemAction> ItemActions
        {
            get { return itemActions; }
            set
            {
                itemActions = value;
                OnPropertyChanged(nameof(ItemActions));
            }
        }

        public virtual bool IsTicketingVisible => false;

        /// <summary>
        /// Same condition the schedule's navigation handler checks before offering directions.
        /// </summary>
        public bool ShowNavigateIcon => model.VenueModel?.Location != null;

        /// <summary>
        /// The base offers only the delete action.
        /// </summary>
        protected virtual void CreateItemActions()
        {
            ItemActions = new List<ItemAction>
            {
                new ItemAction
                {
                    // The casts need these resource keys to exist with string and Color values.
                    Icon = (string)Application.Current.Resources["DeleteIcon"],
                    IconColor = (Color)Application.Current.Resources["RemoveActionColor"],
                    Title = "Action_Delete".LocalizeResx(),
                    FontFamily = (string)Application.Current.Resources["FontAwesomeSolid"],
                    ClickedAction = async () => await DeleteClicked(),
                    IsInBackgroundWorking = IsInBackgroundWorking
                }
            };
        }

        /// <summary>
        /// Items the account may not remove stay with a toast. A bought ticket is cancelled first,
        /// and the item stays when that fails. ItemDeleted is raised only after a removal.
        /// </summary>
        protected async Task DeleteClicked()
        {
            // A signed-in user is taken to have a CurrentUser; missing permissions mean nothing is
            // protected.
            if (UserManager.Instance.IsLoggedIn
                && UserManager.Instance.CurrentUser.Permissions?.AccountNonRemovableItems != null
                && UserManager.Instance.CurrentUser.Permissions.AccountNonRemovableItems.Any(a => a.Id == Id))
            {
                ToastNotification.Notify(Strings.CannotRemoveFromSchedule.LocalizeResx());
                return;
            }

            // With no ticketing module a bought screening is removed without cancelling; a
            // declined or failed cancellation keeps it.
            if (IsBought && Ticketing != null && !await Ticketing.CancelTicket())
                return;

            // RefreshIcon is handed over so the icons follow the new schedule state.
            await this.RemoveFromMyProgram(model, RefreshIcon);

            // The model is checked rather than assumed, since the removal may not have happened.
            if (!model.IsInMyProgram)
                ItemDeleted?.Invoke(this, this);
        }
    }
}
