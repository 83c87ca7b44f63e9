/*
 * Declares an async action sheet given a cancel label and ItemAction choices, returning an
 * ItemAction.
 */
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Models;

namespace Skeleton.Mobile.Fenrilor.DependencyServices
{
    public interface IDialogs
    {
        Task<ItemAction> ShowActionSheet(string cancel, ItemAction[] actions);
    }
}
