using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Effects
{
    /// <summary>
    /// Shared effect that hides the empty footer (trailing separators) of a list; each platform
    /// project supplies the implementation.
    /// </summary>
    public class EmptyFooterEffect : RoutingEffect
    {
        /// <summary>
        /// Id must match the platform's ResolutionGroupName plus ExportEffect name.
        /// </summary>
        public EmptyFooterEffect() : base("Skeleton.EmptyFooterEffect")
        { }
    }
}
