/*
 * Holds setting records, each one a repeated SettingsAllPublicOutput element directly under the
 * parent, with no wrapping array element.
 */
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models
{
    public class SettingsAllPublicResult
    {
        [XmlElement("SettingsAllPublicOutput", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public SettingsAllPublicOutput[] SettingsAllPublicOutputs { get; set; }
    }
}
