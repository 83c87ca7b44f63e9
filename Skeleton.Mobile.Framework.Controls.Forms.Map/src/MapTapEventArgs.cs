/*
 * Carries the map coordinate of a tap to SkeletonMap.Tapped handlers.
 */
using System;
using Xamarin.Forms.Maps;

namespace Skeleton.Mobile.Framework.Controls.Forms.Map
{
    public class MapTapEventArgs : EventArgs
    {
        public Position Position { get; set; }
    }
}
