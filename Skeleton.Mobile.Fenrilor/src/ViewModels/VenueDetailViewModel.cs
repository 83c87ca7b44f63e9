/*
 * Shows one venue's festival program grouped by day and handles the actions on its items.
 * LoadDataInternal runs the base load and fetches the venue's schedule items with this class's
 * navigate and ticketing handlers attached. It then groups the items by calendar date into
 * ItemsGroups, expands the first group and starts photo loading in the background. A ticketing
 * click buys or cancels depending on the item's IsBought flag, and only a successful purchase is
 * also saved to the user's program.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.Abstract;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
	internal class VenueDetailViewModel : VenueViewModel
	{
		/// <summary>
		/// Backing field of ItemsGroups; it stays null until LoadDataInternal has run.
		/// </summary>
		List<GroupItemViewModel<IScheduleItemViewModel>> itemsGroups;
		#region Constructor
		
		public VenueDetailViewModel(Venue model) : base(model) { }
        #endregion

        #region Methods
        /// <summary>
        /// Refreshes icons of ProgramUpcomingItemViewModel items only, so it needs ItemsGroups to
        /// be set by LoadDataInternal first.
        /// </summary>
        public void RefreshIcons()
		{
			foreach (GroupItemViewModel<IScheduleItemViewModel> group in ItemsGroups)
			{
				foreach (IScheduleItemViewModel item in group)
				{
					if (item is ProgramUpcomingItemViewModel)
					{
						(item as ProgramUpcomingItemViewModel).RefreshIcon();
					}
				}
			}
		}

		protected override async Task<bool> LoadDataInternal()
		{
			SetBackgroundWorking(true, StringExtensions.LocalizeResx("VenueDetail_Loading"));
			await base.LoadDataInternal();

			// GroupBy keeps groups in the order each date first appears and .Date drops the time,
			// so items on days A, A, B give two groups, A then B.
			List<IGrouping<DateTime, IScheduleItemViewModel>> list = (await FenrilorItemsTools.GetFestivalProgramInVenue(this, model.Id, null, Item_NavigateClick, Item_TicketingClick)).GroupBy(x => x.OrderDate.Date).ToList();
			List<GroupItemViewModel<IScheduleItemViewModel>> result = new List<GroupItemViewModel<IScheduleItemViewModel>>();
			foreach (IGrouping<DateTime, IScheduleItemViewModel> group in list)
			{
				result.Add(new GroupItemViewModel<IScheduleItemViewModel>(group));
			}
			ItemsGroups = result;

			if (ItemsGroups?.Count > 0)
			{
				// Only the first group, holding the date of the first returned item, opens
				// expanded.
				ItemsGroups[0].Expand(true);
			}

			// Not awaited, so the busy indicator clears and the method returns while photos are
			// still loading.
			StartLoadPhoto(result);

			SetBackgroundWorking(false, "");

			return true;
		}

		private void StartLoadPhoto(List<GroupItemViewModel<IScheduleItemViewModel>> items)
		{
			// Runs on a thread-pool task that nobody awaits; photos load one at a time in group
			// and item order, and items that are not IPhotoItemViewModel are skipped.
			Task.Run(async () =>
			{
				foreach (GroupItemViewModel<IScheduleItemViewModel> group in items)
				{
					foreach (IScheduleItemViewModel item in group)
                    {
                        if (item is IPhotoItemViewModel photoItem)
                        {
							await photoItem.LoadPhoto();
                        }
                    }
				}
			});
		}

		private void Item_NavigateClick(object sender, ProgramUpcomingItemViewModel e)
		{
			NavigateClick();
		}

		private void Item_TicketingClick(object sender, ProgramUpcomingItemViewModel e)
		{
			// Without ticketing the click does nothing; otherwise a bought item is cancelled and
			// an unbought one is bought.
			if(e.Ticketing != null)
            {
				if (e.IsBought)
				{
					CancelBuy_Click(sender, e);
				}
				else
				{
					Buy_Click(sender, e);
				}
			}
		}

		private async void Buy_Click(object sender, ProgramUpcomingItemViewModel e)
		{
			bool result = false;
			if (e.Ticketing != null)
			{
				result = await e.Ticketing.BuyTicket();
			}
			else
			{
				await ErrorLog.Instance.AddRecord(ErrorTypes.Debug, "Can't buy ticket, because ticketing is null", false);
			}

			// The screening is saved to the user's program only after a successful purchase, with
			// no page busy state and no error dialog, and the icon is refreshed afterwards.
			if (result)
			{
				ScreeningManager screeningManager = new ScreeningManager();
				using (new ManagerAssistant(this, screeningManager, startPageBackgroundWorking: false, showDialogAfterError: false))
				{
					await screeningManager.SaveMyProgramScreening(e.Screening, true);
					e.RefreshIcon();
                }
			}
		}

		private async void CancelBuy_Click(object sender, ProgramUpcomingItemViewModel e)
		{
			bool result = false;
			if (e.Ticketing != null)
			{
				result = await e.Ticketing.CancelTicket();
			}
			else
			{
				await ErrorLog.Instance.AddRecord(ErrorTypes.Debug, "Can't cancel ticket, because ticketing is null", false);
			}

			if (result)
			{
				// Cancelling clears only the local bought flag here; no program change is saved.
				e.RemoveIsBought();
                e.RefreshIcon();
			}
		}
		#endregion
		public List<GroupItemViewModel<IScheduleItemViewModel>> ItemsGroups 
		{  
			get
			{
				return itemsGroups;
            }
            private set
            {
				itemsGroups = value;
				OnPropertyChanged("ItemsGroups");
            }
		}

		public IScheduleItemViewModel SelectedItem
		{
			// The getter always returns null, so the setter's value is used only to open that
			// item's detail.
			get { return null; }
			set
			{
				if (value != null)
				{
					value.OpenDetail();
					OnPropertyChanged("SelectedItem");
				}
			}
		}

		public bool ShowNavigation 
		{  
			get
			{
				return model.Location != null;
            } 
		}

		public async void NavigateClick()
		{
			if (model.Location != null)
			{
				// Joins the non-empty parts with commas, so a missing street gives just the name
				// and the city.
				string address = string.Join(", ", new List<string> { model.DisplayName, model.Address?.Street, model.Address?.City }.Where(x => !string.IsNullOrEmpty(x)));
				// Navigation starts only when the dialog returns DialogResult.Left.
				if (await Device.Instance.Dialogs.ShowDialog(StringExtensions.LocalizeResx("Venue_NavigateTitle"), StringExtensions.LocalizeResx("Venue_NavigateToVenue"), StringExtensions.LocalizeResx("Yes"), StringExtensions.LocalizeResx("No")) == DialogResult.Left)
				{
					await GpsNavigationHelper.NavigateToVenue(model.Location, address);
				}
			}
		}
    }
}
