/*
 * Makes sure every item that the current user's permissions mark as non-removable is in that
 * user's program, for both screenings and public events. It does nothing when no user is logged
 * in. Each part fetches its full list and looks up each non-removable item's Id in it. It saves
 * only the matches that are not yet in the program. The two parts run one after the other and do
 * not depend on each other, so a null screening list still lets the events part run.
 */
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;

namespace Skeleton.Mobile.Fenrilor.Tools;

/// <summary>
/// Work with permissions on items for current logged user. 
/// </summary>
public static class AccountPermissionsAssistant
{
	public static async Task RefreshAccountScreenings()
	{
		if (!UserManager.Instance.IsLoggedIn)
		{
			return;
		}

		#region Screenings

		ScreeningManager screeningManager = new ScreeningManager();
		var screenings = await screeningManager.GetScreenings();
		if (screenings != null)
		{
			if (UserManager.Instance.CurrentUser.Permissions?.AccountNonRemovableItems != null)
			{
				foreach (var item in UserManager.Instance.CurrentUser.Permissions?.AccountNonRemovableItems)
				{
					// Screenings are matched on their Id. Items already in the program are
					// skipped, so running this again does not save them a second time.
					var existedProgramScreening = screenings.FirstOrDefault(s => s.Id == item.Id);
					if (existedProgramScreening != null && !existedProgramScreening.IsInMyProgram)
					{
						// Each save is awaited before the next item is checked, so the saves
						// happen one at a time, in the permission list's order.
						await screeningManager.SaveMyProgramScreening(existedProgramScreening);
					}
				}
			}
		}

		#endregion

		#region Public events

		EventManager eventManager = new EventManager();
		var events = await eventManager.GetPublicEvents();
		if (events != null)
		{
			if (UserManager.Instance.CurrentUser.Permissions?.AccountNonRemovableItems != null)
			{
				foreach (var item in UserManager.Instance.CurrentUser.Permissions?.AccountNonRemovableItems)
				{
					// Public events are matched on SystemId rather than Id, against the same
					// permission item Id used for screenings.
					var existedProgramScreening = events.FirstOrDefault(s => s.SystemId == item.Id);
					if (existedProgramScreening != null && !existedProgramScreening.IsInMyProgram)
					{
						await eventManager.SaveMySchedulePublicEvent(existedProgramScreening);
					}
				}
			}
		}

		#endregion
	}
}
