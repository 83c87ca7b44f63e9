/*
 * Config for the general program that also carries navigate and buy handlers, which are attached
 * to upcoming items.
 */
using System;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel.ProgramFactory;

internal class FenrilorProgramConfig : AbsProgramConfig
{
	public EventHandler<ProgramUpcomingItemViewModel> NavigateClick { get; set; }
	public EventHandler<ProgramUpcomingItemViewModel> BuyClick { get; set; }
}
