/*
 * Login and SkeletonPassword pair returned by UserWebRepository.GetSkeletonPassword.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models
{
    internal class Account
    {
        #region Body
        public string Login { get; set; }
        public string SkeletonPassword { get; set; }

        #endregion
    }
}
