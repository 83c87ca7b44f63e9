/*
 * Picks a generator from the config's runtime type and runs it on a thread-pool thread through
 * Task.Run, returning either day groups or a flat list. FenrilorProgramConfig is served by
 * ProgramGenerator and MyProgramConfig by MyProgramGenerator. Both inherit the fetch-and-convert
 * loop and decide only which item view model each screening becomes and which config handlers it
 * gets. When IsUpcoming is set, items become upcoming view models with navigate and buy handlers;
 * otherwise they become past view models.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Modules.Ticketing;
using Skeleton.Mobile.Framework.Controls.Assistant;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel.ProgramFactory;

/// <summary>
/// Program item factory for creating objects according to type.
/// </summary>
internal static class ProgramItemsFactory
{
	public static async Task<List<GroupItemViewModel<AbsProgramItemViewModel>>> CreateProgram(IBackgroundPage page, AbsProgramConfig config)
	{
		// Builds the list on a background thread. A config that is neither FenrilorProgramConfig
		// nor MyProgramConfig leaves the generator null, and the call that follows then throws.
		List<GroupItemViewModel<AbsProgramItemViewModel>> grouped = await Task.Run(async () =>
		{
			AbsProgramGenerator generator = null;
			//check config type
			if (config is FenrilorProgramConfig)
			{
				generator = new ProgramGenerator();
			}
			else if (config is MyProgramConfig)
			{
				generator = new MyProgramGenerator();
			}

			return await generator.ConvertData(page, config);
		});

		return grouped;
	}

	/// <summary>
	/// Uses the same dispatch as CreateProgram but returns items in config.Data order, without
	/// sorting or grouping by day.
	/// </summary>
	public static async Task<List<AbsProgramItemViewModel>> CreateUngroupedProgram(IBackgroundPage page, AbsProgramConfig config)
	{
		List<AbsProgramItemViewModel> ungrouped = await Task.Run(async () =>
		{
			AbsProgramGenerator generator = null;
			//check config type
			if (config is FenrilorProgramConfig)
			{
				generator = new ProgramGenerator();
			}
			else if (config is MyProgramConfig)
			{
				generator = new MyProgramGenerator();
			}

			return await generator.ConvertDataUngrouped(page, config);
		});

		return ungrouped;
	}

	/// <summary>
	/// Builds the general program's items. It attaches no deletion handler, so only navigate and
	/// buy events reach the config.
	/// </summary>
	private class ProgramGenerator : AbsProgramGenerator
	{
		protected override async Task<AbsProgramItemViewModel> LoadItem(AbsProgramConfig config, FenrilorItem fenrilorItem, Screening programItem)
		{
			AbsProgramItemViewModel item;

			if (config.IsUpcoming)
			{
				// Only upcoming items get navigate and buy handlers. These casts assume this
				// generator only ever receives an FenrilorProgramConfig.
				item = await ProgramUpcomingItemViewModel.CreateProgramUpcomingItemViewModel(programItem, fenrilorItem, config.IsInMixedSchedule);
				(item as ProgramUpcomingItemViewModel).NavigateClick += (config as FenrilorProgramConfig).NavigateClick;
				(item as ProgramUpcomingItemViewModel).BuyClick += (config as FenrilorProgramConfig).BuyClick;
			}
			else
			{
				// Past items get no handlers from the config.
				item = new ProgramPastItemViewModel(programItem, fenrilorItem, config.IsInMixedSchedule);
			}

			return item;
		}
	}

	private class MyProgramGenerator : AbsProgramGenerator
	{
		protected override async Task<AbsProgramItemViewModel> LoadItem(AbsProgramConfig config, FenrilorItem fenrilorItem, Screening programItem)
		{
			// Typed as the common my-program base so that ItemDeleted can be attached once, below,
			// whichever branch runs.
			AbsMyProgramItemViewModel item;

			if (config.IsUpcoming)
			{
				ITicketing ticketing = null;
				// Ticketing is looked up only for screenings that implement ITicketable. Other
				// screenings pass null ticketing to the view model.
				if(programItem is ITicketable ticketable)
				{
					ticketing = await TicketingFactory.GetTicketing(ticketable);
				}

				item = new MyProgramUpcomingItemViewModel(programItem, fenrilorItem, ticketing, config.IsInMixedSchedule);
				(item as MyProgramUpcomingItemViewModel).NavigateClick += (config as MyProgramConfig).NavigateClick;
				(item as MyProgramUpcomingItemViewModel).BuyClick += (config as MyProgramConfig).BuyClick;
			}
			else
			{
				item = new MyProgramPastItemViewModel(programItem, fenrilorItem, config.IsInMixedSchedule);
			}
			// Runs after either branch, so past items can also report deletion, unlike the
			// navigate and buy handlers.
			item.ItemDeleted += (config as MyProgramConfig).ItemDeleted;

			return item;
		}
	}
}
