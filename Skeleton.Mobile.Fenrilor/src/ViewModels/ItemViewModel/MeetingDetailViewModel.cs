/*
 * View model for a meeting's detail screen. It exposes the meeting's fields and formats its start
 * and optional end times, and it ties the inherited note handling to this meeting.
 */
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;

public class MeetingDetailViewModel : AbsNotedViewModel
{
	#region Private properties

	private readonly Meeting model = null;
	private readonly string dateFormat = "Common_DateTimeFormat".LocalizeResx();

	#endregion

	#region Public properties

	public int Id => model.Id;

	public string Location => model.Location;

	public string StartFormatted => model.Start.ToString("Common_DateTimeFormat".LocalizeResx());

	/// <summary>
	/// End is nullable. When it is null, the formatted end is empty and EndVisible is false, so the
	/// view can hide that row.
	/// </summary>
	public string EndFormatted => model.End == null ? string.Empty : model.End.Value.ToString("Common_DateTimeFormat".LocalizeResx());

	public bool EndVisible => model.End != null;

	public string Atendees => model.Atendees;

	#endregion

	public MeetingDetailViewModel(Meeting model)
	{
		this.model = model;

		// Must come after the model is assigned, because Id reads model.Id. This sets the
		// inherited entityId and noteType from this meeting.
		entityId = Id;
		noteType = NoteType.Meeting;
	}
}
