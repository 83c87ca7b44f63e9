/*
 * Resolves a section id to its color using the section color map from the app configuration
 * returned by DataManager.GetConfiguration. GetPortableColor does the lookup. For an id that is
 * not in the map, it queues an error log record and returns a fixed fallback color instead of
 * throwing. GetColor converts that result to a Xamarin.Forms Color.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Framework.Controls.Forms.Extensions;
using Skeleton.Mobile.Framework.Error.Log;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Tools
{
    public static class SectionColorFactory
    {
        public async static Task<Framework.Data.Models.Graphic.PortableColor> GetPortableColor(int sectionId)
        {
            var allColors = (await DataManager.GetConfiguration()).SectionColors;

            if (allColors.ContainsKey(sectionId))
            {
                return allColors[sectionId];
            }

            // StartAddRecord is not awaited, so the fallback color is returned without waiting for
            // the log write.
            ErrorLog.Instance.StartAddRecord(Framework.Error.Log.ErrorTypes.Error, $"sectionId={sectionId}", string.Empty, "Section ID not found in VisualConfigurationFactory");
            return new Framework.Data.Models.Graphic.PortableColor("#00000000");
        }

        public static async Task<Color> GetColor(int sectionId)
        {
            return (await GetPortableColor(sectionId)).GetColorFromPortableColor();
        }
    }
}
