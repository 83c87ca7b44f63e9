/*
 * Contract for downloading a list of actions as string-keyed ID items, given a nullable int id, an
 * action id, a table id and a login id.
 */
using Skeleton.Mobile.Framework.Data.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Data.SF.Contracts.WebRepositories
{
	public interface IActionWebRepository
	{
		Task<List<IDItem<string>>> DownloadActions(int? id, string idAction, string idTable, Guid idLogin, CancellationToken token);
	}
}
