/*
 * Declares an item view model whose photo is loaded by an awaitable call.
 */
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.ViewModels.Interfaces
{
    interface IPhotoItemViewModel
    {
        Task LoadPhoto();
    }
}
