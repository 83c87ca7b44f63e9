namespace Skeleton.Mobile.Framework.Data.SF.Contracts.Filters
{
	/// <summary>
	/// Effect applied by the server to a requested image; the member name is sent as the effect text.
	/// </summary>
	public enum ImageDocumentEffects
	{
		Resize
	}
}
