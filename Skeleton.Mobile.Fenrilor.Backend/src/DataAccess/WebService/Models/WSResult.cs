/*
 * Web-service call result with change flag, URL, date, code and message; ToString prints all five
 * on one line for logs, with null values printed as empty.
 */
using System;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models
{
    public class WSResult
    {
        public bool IsChange { get; set; }
        public string Url { get; set; }
        public DateTime? Date { get; set; }
        public int? Code { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            return $"WSResult - IsChange: {IsChange}, Url: {Url}, Date: {Date}, Code: {Code}, Message: {Message}";
        }
    }
}
