/*
 * Supplies the framework's manager-assistant factory with this application's settings: a fixed
 * application id, no database name, cache commits handed to DatabaseRepository, and plain
 * ManagerAssistant instances.
 */
using Skeleton.Mobile.Framework.Controls.Assistant;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Data.SQLitePCL.DatabaseRepositories;

namespace Skeleton.Mobile.Fenrilor.Tools;

/// <summary>
/// Create manager assistant instance with Fenrilor application settings.
/// </summary>
internal class AssistantFactory : IManagerAssistantFactory
{
	public void CommitConnectionCache()
	{
		DatabaseRepository.CommitDatabaseCache();
	}

	/// <summary>
	/// Passes every argument through unchanged, in the same order. By default, background work
	/// starts on the page, an error does not finish the operation, and dialogs are shown for both
	/// general and network errors.
	/// </summary>
	public AbsManagerAssistant CreateManagerAssistant(
		IBackgroundPage page, AbsManager manager, string loadingText, 
		bool startPageBackgroundWorking = true, bool finishAfterError = false, 
		bool showDialogAfterError = true, bool showDialogAfterNetworkError = true)
	{
		return new ManagerAssistant(
			page, manager, loadingText, startPageBackgroundWorking,
			finishAfterError, showDialogAfterError, showDialogAfterNetworkError
		);
	}

	public string ApplicationID => "Fenrilor";

	/// <summary>
	/// Returns null, so this factory gives no database name.
	/// </summary>
	public string DatabaseName => null;
}
