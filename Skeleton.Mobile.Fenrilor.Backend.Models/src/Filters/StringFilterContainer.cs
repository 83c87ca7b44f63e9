/*
 * A filter container whose choices are named only by text.
 */
using System.Collections.Generic;

namespace Skeleton.Mobile.Fenrilor.Backend.Models.Filters
{
    public class StringFilterContainer : AbsFilterContainer
    {
        public List<StringFilterItem> Items { get; set; }
    }
}
