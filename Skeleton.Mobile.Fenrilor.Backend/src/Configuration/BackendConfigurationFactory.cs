/*
 * Gathers fixed app settings for login, notifications, ads, social login, languages and Eventive
 * keys. The properties are expression-bodied and return constants on every read, while
 * GetLanguageList builds its list anew per call.
 */
using System.Collections.Generic;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Models.Graphic;

namespace Skeleton.Mobile.Fenrilor.Backend.Configuration
{
    public static class BackendConfigurationFactory
    {
        public static bool IsLoginEnabled => true;

        #region PopUpBox

        public static string AppleAppId => "YOUR_APPLE_APP_ID";

        public static string NotificationClientId => "dorvetro";

        public static bool IsNotificationsEnabled => true;

        public static int AdDisplayTime => 0;
        public static bool ShowAd => false;
        public static bool ShowLoadingOnAd => false;

        /// <summary>
        /// Returns null, so no ad background color is set here.
        /// </summary>
        public static PortableColor AdBackgroundColor => null;
        #endregion

        #region social-login

        public static bool IsSocialNetworkLoginEnabled => true;

        public static string AndroidGoogleClientId => "YOUR_ANDROID_GOOGLE_CLIENT_ID";
        public static string iOSGoogleClientId => "YOUR_IOS_GOOGLE_CLIENT_ID";

        #endregion

        /// <summary>
        /// Each call builds a fresh list, so a caller can change it without affecting later calls;
        /// English is the only entry with IsBase true.
        /// </summary>
        public static List<Language> GetLanguageList() => new List<Language>
        {
            new Language
            {
                ID = "czech",
                Caption = "Česky",
                Code = "cs-CZ",
                IsBase = false
            },
            new Language
            {
                ID = "english",
                Caption = "English (default)",
                Code = "en-GB",
                IsBase = true
            }
        };

        #region Eventive API keys

        /// <summary>
        /// Unlike the properties above, these are mutable static fields, so any assignment changes
        /// them for the whole process.
        /// </summary>
        public static string FestivalKey = "YOUR_FESTIVAL_KEY";
        public static string EventiveBucket = "YOUR_EVENTIVE_BUCKET";
        public static string EventiveApiKey = "YOUR_EVENTIVE_API_KEY";

        #endregion
    }

}
