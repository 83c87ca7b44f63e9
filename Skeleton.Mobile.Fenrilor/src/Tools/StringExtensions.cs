/*
 * Looks up a key in this assembly's AppResources resource file through the device language
 * manager, used as "Key".LocalizeResx().
 */
using Skeleton.Mobile.Framework.Device;
using System.Reflection;

namespace Skeleton.Mobile.Fenrilor.Tools
{
    public static class StringExtensions
    {
        public static string LocalizeResx(this string key)
        {
            return Device.Instance.LanguageManager.LocaliceResx(key,
                typeof(StringExtensions).GetTypeInfo().Assembly,
                "Skeleton.Mobile.Fenrilor.Resources.AppResources");
        }
    }
}
