/*
 * Row header for one venue, with no times. Its Id is the venue's id, or null without a venue, and
 * ProgramCellItem.BelongsToY matches cells to it by that id.
 */
using System;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Controls.ScheduleTable;

namespace Skeleton.Mobile.Fenrilor.Models.ScheduleTable
{
    class VenueAxisItem : IAxisItem
    {
        public VenueAxisItem(Venue venue)
        {
            Model = venue;
        }

        #region Implementation of IAxisItem

        public int? Id => Model?.Id;

        public DateTime? Start => null;

        public DateTime? End => null;

        #endregion

        public Venue Model { get; private set; }

        public override string ToString()
        {
            return Model.DisplayName ?? "";
        }
    }
}
