/*
 * Holds a Success flag together with the Login it applies to.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models
{
    #region Header
    /// <summary>
    ///  Fenrilor login result.
    /// </summary>
    public class FenrilorLoginResult
    {
        public bool Success { get; set; }
        public string Login { get; set; }
    }
    #endregion
}
