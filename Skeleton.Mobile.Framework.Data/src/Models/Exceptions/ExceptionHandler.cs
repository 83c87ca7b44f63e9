using System;

namespace Skeleton.Mobile.Framework.Data.Models.Exceptions
{
    /// <summary>
    /// Handler of the manager events that carry only the exception.
    /// </summary>
    public delegate void ExceptionHandler(Exception ex);
}
