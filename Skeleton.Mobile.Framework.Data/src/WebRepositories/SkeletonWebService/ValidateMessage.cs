using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.WebRepositories.SkeletonWebService
{
    /// <summary>
    /// One validation message of a Skeleton web service.
    /// </summary>
    [XmlType(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework.Utils")]
    public class ValidateMessage
    {
        public string DisplayName { get; set; }

        public string Property { get; set; }

        /// <summary>
        /// Resource key of the text, when the application localizes it.
        /// </summary>
        public string ResourceName { get; set; }
    }
}
