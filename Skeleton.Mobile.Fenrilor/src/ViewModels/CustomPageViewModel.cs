using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.ViewModels.Abstract;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// A custom page of the menu, read from the downloaded custom pages by its id.
    /// </summary>
    internal class CustomPageViewModel : AbsCustomPageViewModel
    {
        public CustomPageViewModel(int id) : base(id)
        {
        }

        protected override async Task<bool> LoadDataInternal()
        {
            await base.LoadDataInternal();

            CustomPageContent cpContent = new CustomPageContent();
            cpContent.Html = await CustomPagesManager.Instance.GetCustomPageText(Id);

            string skipUrlsRegex = await CustomPagesManager.Instance.GetCustomPageLinks(Id);
            if (!string.IsNullOrEmpty(skipUrlsRegex))
            {
                cpContent.SkipUrlsRegex = SkipUrlsRegex(skipUrlsRegex);
            }

            // A page that is not stored leaves CustomPage unset and the page blank.
            if (!string.IsNullOrEmpty(cpContent.Html))
            {
                cpContent.BaseUrl = await CustomPagesManager.Instance.GetCustomPageBasePath(Id);
                // Android needs an explicit file scheme for the local base path so relative
                // resources in the HTML resolve.
                if (Device.RuntimePlatform == Device.Android)
                {
                    cpContent.BaseUrl = $"file://{cpContent.BaseUrl}";
                }

                CustomPage = cpContent;
            }

            return true;
        }
    }
}
