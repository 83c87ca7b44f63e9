/*
 * Carries a downloaded document's raw content as a byte array.
 */
namespace Skeleton.Mobile.Framework.Data.SF.Contracts.Models
{
	public class Document
	{
		public byte[] Content { get; set; }
	}
}
