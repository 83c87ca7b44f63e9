/*
 * Declares a page that carries a nullable, settable integer page id.
 */
namespace Skeleton.Mobile.Fenrilor.Views.Interfaces
{
    interface IdPage
    {
        int? PageId { get; set; }
    }
}
