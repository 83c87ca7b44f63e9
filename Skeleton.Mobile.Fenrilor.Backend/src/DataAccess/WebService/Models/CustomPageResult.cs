/*
 * Describes a custom page by ID, display name, Url and optional update date; ToString prints all
 * four, and a null DateUpdate shows as empty.
 */
using System;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models
{
    /// <summary>
    /// Custom Page
    /// </summary>
    public class CustomPageResult
    {
        public int ID { get; set; }
        public string DisplayName { get; set; }
        public string Url { get; set; }
        public DateTime? DateUpdate { get; set; }
        public override string ToString()
        {
            return $"CustomPageResult - ID: {ID}, DisplayName: {DisplayName}, Url: {Url}, DateUpdate: {DateUpdate}";
        }
    }
}
