/*
 * Register response; REST registration counts as successful when ID is non-null.
 */
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.Notification.Models
{
    class RegisterClientOutput
    {
        public int? ID { get; set; }
    }
}
