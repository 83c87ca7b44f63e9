/*
 * Returns the invitation held on the account from DataManager.GetAccount, or null when loading
 * fails and HandleException has taken the error.
 */
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using System;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
	public class InvitationManager : AbsManager
	{
		public async Task<Invitation> GetInvitation()
		{
			try
			{
				var account = await DataManager.GetAccount();

				return account.Invitation;
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return null;
			}
		}
	}
}
