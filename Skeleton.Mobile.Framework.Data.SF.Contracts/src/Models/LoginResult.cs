/*
 * Holds the two nullable login ids returned by IUserWebRepository's login calls.
 */
using System;

namespace Skeleton.Mobile.Framework.Data.SF.Contracts.Models
{
	public class LoginResult
	{
		public Guid? IdLogin { get; set; }
		public Guid? IdLoginPersistent { get; set; }
    }
}
