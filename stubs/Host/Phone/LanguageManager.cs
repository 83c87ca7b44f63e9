// Stands in for the Android language manager: the machine's UI culture, English where it has none.
using System.Globalization;
using Skeleton.Mobile.Framework.Device.Localization;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    public class LanguageManager : AbsLanguageManager
    {
        public override string GetCurrentLanguageName() => GetCurrentCultureInfo().Name;

        public override string GetLanguageCodeISO639_1(string languageName) => new CultureInfo(languageName).TwoLetterISOLanguageName;

        public override string GetCurrentLanguageCodeISO639_1() => GetCurrentCultureInfo().TwoLetterISOLanguageName;

        public override string GetLanguageCodeISO639(string languageName) => new CultureInfo(languageName).ThreeLetterISOLanguageName;

        public override string GetCurrentLanguageCodeISO639() => GetCurrentCultureInfo().ThreeLetterISOLanguageName;

        public override string GetCurrentLanguageCodeISO3166() => new RegionInfo(GetCurrentCultureInfo().Name).TwoLetterISORegionName;

        /// <summary>
        /// Called by the base constructor, so it uses no field of this class.
        /// </summary>
        public override CultureInfo GetCurrentCultureInfo()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            return culture.Name.Length > 0 ? CultureInfo.CreateSpecificCulture(culture.Name) : new CultureInfo("en-US");
        }
    }
}
