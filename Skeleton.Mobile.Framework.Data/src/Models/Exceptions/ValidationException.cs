using System;
using System.Linq;
using Skeleton.Mobile.Framework.Data.WebRepositories.SkeletonWebService;

namespace Skeleton.Mobile.Framework.Data.Models.Exceptions
{
    /// <summary>
    /// The server refused the data; each refusal is one <see cref="ValidateMessage"/>.
    /// </summary>
    public class ValidationException : Exception
    {
        /// <summary>
        /// A plain message becomes the one validation message, so it is shown like the others.
        /// </summary>
        public ValidationException(string message)
            : base(message)
        {
            this.Validations = new[] { new ValidateMessage { DisplayName = message } };
        }

        public ValidationException(params ValidateMessage[] validations)
            : base(string.Join("\n", validations.Select(x => x.DisplayName)))
        {
            this.Validations = validations;
        }

        public ValidateMessage[] Validations { get; private set; }
    }
}
