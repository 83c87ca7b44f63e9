using System;

namespace Skeleton.Mobile.Framework.Tools.Nullable
{
    /// <summary>
    /// A reply whose content could not be read; Content holds what arrived.
    /// </summary>
    public class BadContentFormatException : Exception
    {
        public BadContentFormatException(string content, string message) : base(message)
        {
            Content = content;
        }

        public string Content { get; }
    }
}
