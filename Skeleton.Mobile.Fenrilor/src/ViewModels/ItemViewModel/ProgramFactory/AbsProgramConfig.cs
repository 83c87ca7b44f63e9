/*
 * Shared input for the program generators: the screenings to convert, an upcoming-or-past switch
 * that picks the item type, and a mixed-schedule flag passed to each item.
 */
using System.Collections.Generic;
using Skeleton.Mobile.Fenrilor.Backend.Models;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel.ProgramFactory;

internal abstract class AbsProgramConfig
{
	public List<Screening> Data { get; set; }
	public bool IsUpcoming { get; set; }
	public bool IsInMixedSchedule { get; set; }
}
