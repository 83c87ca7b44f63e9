/*
 * One setting record returned by ISettingsWebRepository.GetSettings; its value is kept as a
 * string.
 */
namespace Skeleton.Mobile.Framework.Data.SF.Contracts.Models
{
	public class Settings
	{
		public string Description { get; set; }
		public string DisplayName { get; set; }
		public string ID { get; set; }
		public string ID_Module { get; set; }
		public string ID_SettingsType { get; set; }
		public string Value { get; set; }
    }
}
