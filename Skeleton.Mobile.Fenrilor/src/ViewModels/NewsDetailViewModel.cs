/*
 * Builds a news item's custom page from the stored HTML, links and base path for the id given to
 * the base constructor. When no HTML is stored, it runs one forced custom-page update and reads
 * again. If there is still nothing, it shows a localized not-found dialog and leaves CustomPage
 * unassigned.
 */
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.Abstract;
using Skeleton.Mobile.Fenrilor.Views;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    internal class NewsDetailViewModel : AbsCustomPageViewModel
    {
        public NewsDetailViewModel(int id) : base(id)
        {
        }

        protected override async Task<bool> LoadDataInternal()
        {
            await base.LoadDataInternal();

            CustomPageContent cpContent = new CustomPageContent();
            cpContent.Html = await NewsManager.Instance.GetNewsCustomPageText(Id);

            if (string.IsNullOrEmpty(cpContent.Html))
            {
                // mozna nejsou stazeny, zkusim to stahnout
                SetBackgroundWorking(true);
                // Called with the current time and force true, and the busy indicator is on only
                // during this retry.
                await InitApp.CheckForUpdateNewsCustomPages(System.DateTime.Now, true, false);
                cpContent.Html = await NewsManager.Instance.GetNewsCustomPageText(Id);
                SetBackgroundWorking(false);
            }
            
            string skipUrlsRegex = await NewsManager.Instance.GetNewsCustomPageLinks(Id);
            // The links value is read and converted even when no HTML was found; when it is empty,
            // SkipUrlsRegex keeps its default.
            if (!string.IsNullOrEmpty(skipUrlsRegex))
            {
                cpContent.SkipUrlsRegex = SkipUrlsRegex(skipUrlsRegex);
            }

            if (!string.IsNullOrEmpty(cpContent.Html))
            {
                cpContent.BaseUrl = await NewsManager.Instance.GetNewsCustomPageBasePath(Id);
                if (Device.RuntimePlatform == Device.Android)
                {
                    cpContent.BaseUrl = $"file://{cpContent.BaseUrl}";
                }

                CustomPage = cpContent;
            }
            else
            {
                App.SafeDialog(StringExtensions.LocalizeResx("NewsDetailPage_NotFoundTitle"), StringExtensions.LocalizeResx("NewsDetailPage_NotFoundMessage"));
            }

            // Returns true even when the page was not found; the dialog is the only signal.
            return true;
        }
    }
}
