/*
 * Contract for fetching Settings records for a login; the optional id defaults to null.
 */
using Skeleton.Mobile.Framework.Data.SF.Contracts.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Data.SF.Contracts.WebRepositories
{
	public interface ISettingsWebRepository
	{
		Task<List<Settings>> GetSettings(Guid idLogin, CancellationToken token, string id = null);
	}
}
