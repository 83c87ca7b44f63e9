using System;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Controls.ScheduleTable
{
	/// <summary>
	/// Workaround část gridu
	/// </summary>
    internal class DirtyWorkaroundGrid : Grid
    {
        /// <summary>
        /// Pojmenování gridu kvůli debuggingu
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Any exception thrown while the base grid lays out its children is swallowed, so that
        /// pass is silently skipped and the children keep whatever positions they already had.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            try
            {
                base.LayoutChildren(x, y, width, height);
            }
            catch (Exception)
            {}
        }
    }
}
