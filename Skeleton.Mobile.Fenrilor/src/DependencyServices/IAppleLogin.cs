/*
 * Declares Apple sign-in returning a SocialLoginResult, and a matching logout.
 */
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;

namespace Skeleton.Mobile.Fenrilor.DependencyServices
{
    public interface IAppleLogin
    {
        void Logout();
        Task<SocialLoginResult> Login();
    }
}
