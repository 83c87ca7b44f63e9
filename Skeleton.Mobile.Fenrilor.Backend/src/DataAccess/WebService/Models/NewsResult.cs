/*
 * News record from the web service tied to a custom page, with an optional document id, update and
 * publish dates, and a document hash.
 */
using System;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models
{
    public class NewsResult
    {
        public int ID { get; set; }

        public int ID_CustomPage { get; set; }

        public string DisplayName { get; set; }

        public string Perex { get; set; }

        public string Url { get; set; }

        public int? ID_Document { get; set; }

        public DateTime? DateUpdate { get; set; }

        public DateTime? DatePublish { get; set; }

        public string DocumentHash { get; set; }
    }
}
