using System;
using System.Reflection;
using Skeleton.Mobile.Framework.Device;

namespace Skeleton.Mobile.Framework.Controls.Localization
{
    /// <summary>
    /// Rozšíření funkčnosti <see cref="string"/>.
    /// </summary>
    public static class StringExtensions
    {
        #region Methods

        /// <summary>
        /// Lokalizace pro aktuální kulturu stavu použít pouze pro lokalizaci resource uprávánem tomto projektu.
        /// </summary>
        [Obsolete("Místo této metody použít metodu Skeleton.Mobile.Framework.Data.Localization.LocalizeDataResx()", true)]
        public static string LocalizeControlsResx(this string key)
        {
            // Marked obsolete with error set to true, so any call fails to compile; the body only
            // shows which assembly and resource base name the lookup was bound to.
            return Device.Device.Instance.LanguageManager.LocaliceResx(key, typeof(StringExtensions).GetTypeInfo().Assembly, "Skeleton.Mobile.Framework.Controls.Resources.AppResources");
        }

        #endregion
    }
}
