/*
 * One text-named filter choice with the ids it matches and a count.
 */
using System.Collections.Generic;

namespace Skeleton.Mobile.Fenrilor.Backend.Models.Filters
{
    public class StringFilterItem
    {
        public string DisplayName { get; set; }
        public List<int> Ids { get; set; }
        public int ItemCount { get; set; }
    }
}
