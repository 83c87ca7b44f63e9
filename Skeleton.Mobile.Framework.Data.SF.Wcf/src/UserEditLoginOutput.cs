/*
 * Reads a UserEditLoginResult element whose only content is a list of validation messages. The
 * wrapper and the items use different data-contract namespaces.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Skeleton.Mobile.Framework.Data.WebRepositories.SkeletonWebService;

namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models
{
    [XmlRoot("UserEditLoginResult")]
    public class UserEditLoginOutput
    {
        [XmlArray(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        [XmlArrayItem("ValidateMessage", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework.Utils")]
        public List<ValidateMessage> ValidationMessages { get; set; }
    }
}
