/*
 * Looks up display colours in the configuration fetched through the data manager, for sections by
 * numeric ID and for categories by name. Each lookup awaits the configuration again. A missing key
 * is written to the error log, and the method then returns a fixed fallback colour instead of
 * throwing. The Color variants wrap the portable lookups and convert the result for Xamarin.Forms.
 */
using System;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Framework.Controls.Forms.Extensions;
using Skeleton.Mobile.Framework.Data.Models.Graphic;
using Skeleton.Mobile.Framework.Error.Log;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Tools
{
    public static class FilterColorFactory
    {
        public static async Task<PortableColor> GetSectionPortableColor(int sectionId)
        {
            var colors = (await DataManager.GetConfiguration()).SectionColors;
            // ContainsKey guards the indexer, so an unknown ID never throws here. The error is
            // logged and execution falls through to the fallback below.
            if (colors.ContainsKey(sectionId))
                return colors[sectionId];
            else
                ErrorLog.Instance.StartAddRecord(Framework.Error.Log.ErrorTypes.SharedResources, string.Format("sectionId={0}", sectionId), string.Empty, "Section ID not found in XML - SectionColors");

            return new PortableColor("#00000000");
        }

        public static async Task<Color> GetSectionColor(int sectionId)
        {
            return (await GetSectionPortableColor(sectionId)).GetColorFromPortableColor();
        }

        public static async Task<PortableColor> GetCategoryPortableColor(string categoryName)
        {
            var colors = (await DataManager.GetConfiguration()).CategoryColors;
            if (colors.ContainsKey(categoryName))
                return colors[categoryName];
            else
                ErrorLog.Instance.StartAddRecord(Framework.Error.Log.ErrorTypes.SharedResources, "categoryName=" + categoryName, string.Empty, "Category name not found in XML - CategoryColors");

            return new PortableColor("#00000000");
        }

        public static async Task<Color> GetCategoryColor(string categoryName)
        {
            return (await GetCategoryPortableColor(categoryName)).GetColorFromPortableColor();
        }
    }
}
