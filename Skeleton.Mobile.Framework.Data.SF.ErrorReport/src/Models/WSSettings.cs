/*
 * Limits read from the GetSettings operation; GetMaxSize subtracts RequestExpense percent from
 * MaxRequestSize and multiplies by 1024 to get the upload budget.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.ErrorReport.Models
{
    [XmlRoot("GetSettingsResult")]
    public class WSSettings
    {
        [XmlElement(ElementName = "MaxRequestSize", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public int MaxRequestSize { get; set; }
        [XmlElement(ElementName = "RequestExpense", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public int RequestExpense { get; set; }
    }
}
