/*
 * Reads a UserEditPasswordRequestResult element containing only validation messages. The list
 * wrapper and its ValidateMessage items use separate namespaces that must match the incoming XML.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Skeleton.Mobile.Framework.Data.WebRepositories.SkeletonWebService;

namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models
{
    [XmlRoot("UserEditPasswordRequestResult")]
    public class UserEditPasswordRequestOutput
    {
        [XmlArray(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        [XmlArrayItem("ValidateMessage", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework.Utils")]
        public List<ValidateMessage> ValidationMessages { get; set; }
    }
}
