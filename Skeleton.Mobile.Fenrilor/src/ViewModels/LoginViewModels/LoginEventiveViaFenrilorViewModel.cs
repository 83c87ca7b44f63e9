using System.Threading.Tasks;
using System.Web;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Tools;

namespace Skeleton.Mobile.Fenrilor.ViewModels.LoginViewModels
{
    /// <summary>
    /// Eventive sign-in through the Fenrilor account: Eventive's page sends the app back to
    /// fenrilor_login with the Fenrilor token, which Eventive then takes for its own session. The
    /// Facebook and Google sign-ins of the same web page stay with the base class.
    /// </summary>
    internal class LoginEventiveViaFenrilorViewModel : LoginFenrilorViewModel
    {
        /// <summary>
        /// Reads the "token" query parameter of the redirect.
        /// </summary>
        public override async Task<bool> FenrilorLogin(string url)
        {
            string token = HttpUtility.ParseQueryString(url).Get("token");

            var manager = new EventiveManager();
            using (new ManagerAssistant(this, manager, "Login_Loading".LocalizeResx(), true, false, true, true))
            {
                return await manager.Login(token);
            }
        }
    }
}
