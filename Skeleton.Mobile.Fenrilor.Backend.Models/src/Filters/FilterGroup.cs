/*
 * Filter containers for one kind of item; XmlArrayItem lets XmlSerializer read both container
 * subclasses into Items.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Fenrilor.Backend.Models.Filters
{
    public class FilterGroup
    {
        public FilterGroupType Type { get; set; }

        [XmlArrayItem(typeof(StringFilterContainer))]
        [XmlArrayItem(typeof(IntFilterContainer))]
        public List<AbsFilterContainer> Items { get; set; }
    }
}
