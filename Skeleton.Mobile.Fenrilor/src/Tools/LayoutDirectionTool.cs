/*
 * Works out from the saved language whether the UI should run right-to-left. It applies that
 * direction through the platform's ILayoutDirection service and returns the matching Forms
 * FlowDirection.
 */
using System.Linq;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Tools
{
    internal static class LayoutDirectionTool
    {
        /// <summary>
        /// Base language codes written right-to-left. Regional variants are matched by their prefix
        /// in IsRightToLeftDirection.
        /// </summary>
        private static string[] RightLanguages = { "ar", "he", "fa", "ur" };

        public static FlowDirection RefreshLayoutDirection()
        {
            // Null means no language is saved. In that case the platform is not touched and
            // MatchParent leaves the direction to the parent.
            bool? isRight = IsRightToLeftDirection();
            if (isRight != null)
                return ChangeLayoutDirection(!isRight.Value);
            return FlowDirection.MatchParent;
        }

        private static FlowDirection ChangeLayoutDirection(bool leftToRight)
        {
            // The platform service is told first, and then the same choice is mapped to the Forms
            // enum for the caller.
            var layoutDirection = DependencyService.Get<ILayoutDirection>();
            layoutDirection.SetLayoutDirection(leftToRight);
            if (!leftToRight)
                return FlowDirection.RightToLeft;
            return FlowDirection.LeftToRight;
        }

        public static bool? IsRightToLeftDirection()
        {
            var currentLanguage = SettingsManager.Instance.LoadLanguage();
            if (currentLanguage != null)
            {
                // An exact match is tried first, so a bare code such as "ar" succeeds here.
                bool isRight = RightLanguages.Contains(currentLanguage.Code);
                if (!isRight)
                {
                    // Longer codes are cut at the first dash and the prefix is retried: "ar-SA"
                    // becomes "ar" and is right-to-left, while "en-US" becomes "en" and is not.
                    if (currentLanguage.Code.Length > 2)
                    {
                        var lang = currentLanguage.Code.Split('-')[0];
                        isRight = RightLanguages.Contains(lang);
                    }
                }

                return isRight;
            }

            return null;
        }
    }
}
