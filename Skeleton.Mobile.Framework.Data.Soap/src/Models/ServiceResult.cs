/*
 * Holds either a deserialized result or a fault exception; an empty method response leaves both
 * unset.
 */
using System;

namespace Skeleton.Mobile.Framework.Data.Soap.Models
{
    public class ServiceResult<TOutput>
    {
        public TOutput Result { get; set; }
        public Exception Exception { get; set; }
    }
}
