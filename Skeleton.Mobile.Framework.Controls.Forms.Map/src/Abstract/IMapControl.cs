/*
 * Declares the single zoom operation that SkeletonMap delegates to once SetControl registers an
 * implementation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Device.Location;

namespace Skeleton.Mobile.Framework.Controls.Forms.Map.Abstract
{
    public interface IMapControl
    {
        Task ZoomOn(IList<Gps> points);
    }
}
