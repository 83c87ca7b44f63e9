namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class Language
    {
        public string ID { get; set; }
        public string Caption { get; set; }
        /// <summary>
        /// Culture code, e.g. "cs-CZ"; part of the data file names.
        /// </summary>
        public string Code { get; set; }
        public bool IsBase { get; set; }
    }
}
