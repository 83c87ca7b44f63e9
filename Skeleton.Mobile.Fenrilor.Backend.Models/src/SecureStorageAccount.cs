using System.Collections.Generic;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// Saved credentials; kept as JSON in the secure storage.
    /// </summary>
    public class SecureStorageAccount
    {
        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }
}
