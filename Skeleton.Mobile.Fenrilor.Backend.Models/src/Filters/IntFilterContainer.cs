/*
 * A filter container whose choices are keyed by integer ids.
 */
using System.Collections.Generic;

namespace Skeleton.Mobile.Fenrilor.Backend.Models.Filters
{
    public class IntFilterContainer : AbsFilterContainer
    {
        public List<IntFilterItem> Items { get; set; }
    }
}
