/*
 * Declares the error and failure notifications a data manager exposes; the interface has no
 * methods, so implementers raise these events and callers attach handlers to them.
 */
namespace Skeleton.Mobile.Framework.Data.Manager
{
	using System;
	using Skeleton.Mobile.Framework.Data.Models.Exceptions;
	using Skeleton.Mobile.Framework.Tools.Nullable;


	public interface IManager
	{
		event ExceptionHandler AuthenticationError;

		/// <summary>
		/// This event carries no exception, only plain EventArgs.
		/// </summary>
		event EventHandler NetworkNotAvailable;

		event ExceptionHandler NetworkError;

		event ExceptionHandler DatabaseError;

		event ExceptionHandler UnknowError;

		/// <summary>
		/// Typed with the base Exception, so any exception type can be passed here.
		/// </summary>
		event EventHandler<Exception> ValidationFailed;

		event EventHandler<BluetoothException> BluetoothCommunicationFailed;

		event EventHandler<BadContentFormatException> ServerError;

		event EventHandler<ServiceUnavailableException> ServerUnavailableError;

		event EventHandler<InternalServerErrorException> InternalServerError;

		event EventHandler<ValidationException> ValidationError;

		event EventHandler<WarningException> WarningError;

		event EventHandler<UserLoggedOutException> UserLoggedOutError;
	}
}
