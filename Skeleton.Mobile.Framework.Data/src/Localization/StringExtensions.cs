using System.Reflection;

namespace Skeleton.Mobile.Framework.Data.Localization
{
    /// <summary>
    /// Texts of this assembly's resources.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// The text of the key in the application language; the key itself when there is none.
        /// </summary>
        public static string LocalizeDataResx(this string key)
        {
            return Device.Device.Instance.LanguageManager.LocaliceResx(key, typeof(StringExtensions).GetTypeInfo().Assembly, "Skeleton.Mobile.Framework.Data.Resources.AppResources");
        }
    }
}
