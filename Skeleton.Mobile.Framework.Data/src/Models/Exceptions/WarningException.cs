using System;

namespace Skeleton.Mobile.Framework.Data.Models.Exceptions
{
    /// <summary>
    /// Tells the user about the state of the content; the texts are given directly or by resource keys.
    /// </summary>
    public class Warning
    {
        public string Title { get; set; }

        public string TitleResource { get; set; }

        public string DisplayName { get; set; }

        public string DisplayNameResource { get; set; }
    }

    public class WarningException : Exception
    {
        public WarningException(Warning warning)
            : base(warning.DisplayName ?? warning.DisplayNameResource)
        {
            this.Warning = warning;
        }

        public Warning Warning { get; private set; }
    }
}
