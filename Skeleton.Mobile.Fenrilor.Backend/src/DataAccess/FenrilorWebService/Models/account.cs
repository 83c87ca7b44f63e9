/*
 * XML target whose lowercase member names match the response's element names.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.FenrilorWebService.Models
{
    public class account
    {
        public string login { get; set; }
        public string skeleton_password { get; set; }
    }
}
