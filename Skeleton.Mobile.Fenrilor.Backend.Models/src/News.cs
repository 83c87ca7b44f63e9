/*
 * A news item: two nullable dates, title, perex, an optional document id with its hash, and a
 * custom page id.
 */
using System;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class News
    {
        public int Id { get; set; }
        public DateTime? Date { get; set; }
        public DateTime? DatePublished { get; set; }
        public string Title { get; set; }
        public string Perex { get; set; }
        public int? DocumentId { get; set; }
        public string DocumentHash { get; set; }
        public int CustomPageId { get; set; }
    }
}
