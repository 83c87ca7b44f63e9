/*
 * Declares Facebook sign-in that takes permission strings and returns a SocialLoginResult, plus
 * logout.
 */
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;

namespace Skeleton.Mobile.Fenrilor.DependencyServices
{
    public interface IFacebookLogin
    {
        Task<SocialLoginResult> Login(string[] permissions);
        void Logout();
    }
}
