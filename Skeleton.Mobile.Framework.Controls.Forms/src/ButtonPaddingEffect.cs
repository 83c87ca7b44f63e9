/*
 * Shared-code handle that each platform resolves to its own effect implementation.
 */
using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Effects
{
    public class ButtonPaddingEffect: RoutingEffect
    {
        /// <summary>
        /// The effect is looked up by this exact group-qualified name.
        /// </summary>
        public ButtonPaddingEffect() : base("Skeleton.ButtonPaddingEffect")
        { }
    }
}
