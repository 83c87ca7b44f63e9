using SQLite;
using System;

namespace Skeleton.Mobile.Framework.Data.SF.Cache.Database.Model
{
    /// <summary>
    /// One row per cached variant of a document; Id, assigned by SQLite on insert, also names the
    /// cached file, so it must not change once the file is written.
    /// </summary>
    internal class DocumentData
    {
        /// <summary>
        /// ID
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// Document ID
        /// </summary>
        public int DocumentID { get; set; }
        /// <summary>
        /// Document Hash
        /// </summary>
        public string DocumentHash { get; set; }
        /// <summary>
        /// Last Used
        /// </summary>
        public DateTime LastUsed { get; set; }
        /// <summary>
        /// Width
        /// </summary>
        public int? Width { get; set; }
        /// <summary>
        /// Height
        /// </summary>
        public int? Height { get; set; }
        /// <summary>
        /// Effect
        /// </summary>
        public string Effect { get; set; }
    }
}
