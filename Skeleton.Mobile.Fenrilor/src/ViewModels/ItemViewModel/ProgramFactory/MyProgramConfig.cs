/*
 * Config for the user's own program. It adds navigate and buy handlers for upcoming items and a
 * deletion handler that is attached to both upcoming and past items.
 */
using System;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel.ProgramFactory;

internal class MyProgramConfig : AbsProgramConfig
{
	public EventHandler<MyProgramUpcomingItemViewModel> NavigateClick { get; set; }
	public EventHandler<IScheduleItemViewModel> ItemDeleted { get; set; }
	public EventHandler<MyProgramUpcomingItemViewModel> BuyClick { get; set; }
}
