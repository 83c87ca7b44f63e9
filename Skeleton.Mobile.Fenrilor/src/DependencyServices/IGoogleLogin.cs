/*
 * Declares Google sign-in. Unlike the Apple and Facebook logins, its logout is awaitable.
 */
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;

namespace Skeleton.Mobile.Fenrilor.DependencyServices
{
    public interface IGoogleLogin
    {
        Task Logout();
        Task<SocialLoginResult> Login();
    }
}
