/*
 * Keeps an application language separate from the device culture and localizes keys from .resx
 * resources in that language. The device culture from the abstract GetCurrentCultureInfo seeds the
 * language at construction and after ResetCurrentLanguage, while SetApplicationLanguage overrides
 * it. LocaliceResx then looks keys up in that language through a ResourceManager cached per
 * resource namespace.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Reflection;
using System.Text;

namespace Skeleton.Mobile.Framework.Device.Localization
{
    public abstract class AbsLanguageManager
    {
        public abstract string GetCurrentLanguageName();

        public abstract string GetLanguageCodeISO639_1(string languageName);

        public abstract string GetCurrentLanguageCodeISO639_1();

        public abstract string GetLanguageCodeISO639(string languageName);

        public abstract string GetCurrentLanguageCodeISO639();

        public abstract string GetCurrentLanguageCodeISO3166();

        public abstract CultureInfo GetCurrentCultureInfo();

        /// <summary>
        /// Keyed by resource namespace only, so the assembly passed on the first call for a
        /// namespace is the one used on all later calls.
        /// </summary>
        private readonly Dictionary<string, ResourceManager> resourceManagers = new Dictionary<string, ResourceManager>();

        private CultureInfo currentLanguage;

        public AbsLanguageManager()
        {
            // This virtual call runs before the subclass constructor body, so an implementation of
            // GetCurrentCultureInfo cannot rely on fields that constructor sets.
            currentLanguage = this.GetCurrentCultureInfo();
        }
		
		public string LocaliceResx(string key, Assembly assembly, string resourceNamespace)
        {
            if (!string.IsNullOrEmpty(key))
            {
                if (!resourceManagers.ContainsKey(resourceNamespace))
                {
                    this.resourceManagers.Add(resourceNamespace, new ResourceManager(resourceNamespace, assembly));
                }

                string localizedText = this.resourceManagers[resourceNamespace].GetString(key, this.currentLanguage);

                // A key with no resource falls back to the key itself, so unlocalized keys show as
                // they are.
                if (localizedText == null)
                {
                    localizedText = key;
                }

                return localizedText;
            }
            else
            {
                return string.Empty;
            }
        }
        

        /// <summary>
        /// Setup Language of application. Please, use method before loading data from other assemblies
        /// </summary>
        /// <param name="language"></param>
        public void SetApplicationLanguage(CultureInfo language)
        {
            this.currentLanguage = language;
        }

        public CultureInfo GetApplicationLanguage()
        {
            return this.currentLanguage;
        }

        public string GetApplicationLanguageCodeISO639_1()
        {
           // Takes the first two characters of the culture name, so cs-CZ gives cs; the name must
           // be at least two characters long.
           return this.currentLanguage.ToString().Substring(0, 2);
        }

        public void ResetCurrentLanguage()
        {
            this.currentLanguage = this.GetCurrentCultureInfo();
        }
    }
}
