/*
 * Turns a config's screenings into program item view models, either as a flat list or grouped by
 * calendar day. For each screening, the flat path fetches event detail through a manager chosen by
 * its EventType, then lets the subclass's LoadItem build the item. The grouped path sorts that
 * result and splits it into days. A null Data list gives an empty result from both paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers.Factories;
using Skeleton.Mobile.Fenrilor.Backend.Managers.Interfaces;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Controls.Assistant;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel.ProgramFactory;

internal abstract class AbsProgramGenerator
{
	protected abstract Task<AbsProgramItemViewModel> LoadItem(AbsProgramConfig config, FenrilorItem fenrilorItem, Screening programItem);

	public async Task<List<GroupItemViewModel<AbsProgramItemViewModel>>> ConvertData(IBackgroundPage page, AbsProgramConfig config)
	{
		List<GroupItemViewModel<AbsProgramItemViewModel>> output = new();

		if (config.Data != null)
		{
			// Sorting before GroupBy keeps both the groups and their members in time order,
			// because GroupBy emits groups in order of first appearance. For example, day 2 09:00,
			// day 1 20:00 and day 2 07:00 become day 1 [20:00], then day 2 [07:00, 09:00].
			List<IGrouping<DateTime,AbsProgramItemViewModel>> grouped = 
				(await ConvertDataUngrouped(page, config)).OrderBy(x => x.Date).GroupBy(x => x.Date.Date).ToList();
			foreach (IGrouping<DateTime, AbsProgramItemViewModel> group in grouped)
			{
				GroupItemViewModel<AbsProgramItemViewModel> newGroup = new GroupItemViewModel<AbsProgramItemViewModel>(group);
				output.Add(newGroup);
			}
		}

		return output;
	}

	public async Task<List<AbsProgramItemViewModel>> ConvertDataUngrouped(IBackgroundPage page, AbsProgramConfig config)
	{
		List<AbsProgramItemViewModel> converted = new();

		if (config.Data != null)
		{
			using ManagerAssistant assistant = new ManagerAssistant(page);
			// Items are awaited one at a time, so the output keeps config.Data order. One
			// assistant serves the whole loop and is disposed when the method returns.
			foreach (Screening programItem in config.Data)
			{
				IFenrilorItemManager manager = FenrilorManagerFactory.GetFenrilorManager(programItem.EventType);
				// Set again for each screening, because each one may need a different manager.
				assistant.SetManager(manager);

				FenrilorItem fenrilorItem = await manager.GetFenrilorItemDetail(programItem.Event.SystemId);

				converted.Add(await LoadItem(config, fenrilorItem, programItem));
			}
		}

		return converted;
	}
}
