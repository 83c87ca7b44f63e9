namespace Fenrilor.Backend.Models
{
    public class LoginResult
    {
        public bool LoginSuccess { get; set; }
        public bool DataUpdated { get; set; }
        /// <summary>
        /// The account data of the last language was used.
        /// </summary>
        public bool LoadedOldData { get; set; }
    }
}
