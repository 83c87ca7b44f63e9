/*
 * Which filter container kinds are chosen for one filter group kind.
 */
using System.Collections.Generic;
using Skeleton.Mobile.Fenrilor.Backend.Models.Filters;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class SelectedFilter
    {
        public FilterGroupType GroupType { get; set; }
        public List<FilterContainerType> FilterTypes { get; set; }
    }
}
