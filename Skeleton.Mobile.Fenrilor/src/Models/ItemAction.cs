/*
 * Describes one action button on an item: its label, icon, colour, font and the delegate run when
 * it is clicked. ToString yields the title.
 */
using System;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Models
{
    /// <summary>
    /// Represents action for the item buttons (like remove from favorites, ...)
    /// </summary>
    public class ItemAction
    {
        #region Public properties

        public string Icon { get; set; }

        public string Title { get; set; }
        public Color IconColor { get; set; }
        /// <summary>
        /// True only when the icon colour equals the RemoveActionColor resource, so destructive
        /// styling follows from the colour choice.
        /// </summary>
        public bool IsDestructiveStyleOniOS { get { return IconColor == (Color)App.Current.Resources["RemoveActionColor"]; } }
        public Action ClickedAction { get; set; }

        public string FontFamily { get; set; }

        public bool IsInBackgroundWorking { get; set; } = false;

        #endregion

        #region Public methods
        public override string ToString()
        {
            return Title;
        }

        #endregion
    }
}
