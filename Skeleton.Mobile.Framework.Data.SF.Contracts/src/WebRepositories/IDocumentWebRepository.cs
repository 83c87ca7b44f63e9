/*
 * Contract for fetching a document's bytes by id with optional width, height and an effect string;
 * one overload sends a login id, the other does not.
 */
using Skeleton.Mobile.Framework.Data.SF.Contracts.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Data.SF.Contracts.WebRepositories
{
	public interface IDocumentWebRepository
	{		
		Task<Document> GetDocument(int documentId, int? width, int? height, string effect, Guid idLogin, CancellationToken token);
		Task<Document> GetDocument(int documentId, int? width, int? height, string effect, CancellationToken token);
	}
}
