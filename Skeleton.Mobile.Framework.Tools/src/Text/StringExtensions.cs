using System.Net;
using System.Text.RegularExpressions;

namespace Skeleton.Mobile.Framework.Tools.Text
{
    public static class StringExtensions
    {
        /// <summary>
        /// Removes HTML tags and decodes entities, so markup can be shown as plain text.
        /// </summary>
        public static string StripHtml(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            string withoutTags = Regex.Replace(text, "<[^>]*>", string.Empty);
            return WebUtility.HtmlDecode(withoutTags).Trim();
        }
    }
}
