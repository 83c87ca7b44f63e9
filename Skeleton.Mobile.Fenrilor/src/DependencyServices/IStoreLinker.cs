/*
 * Declares a single parameterless platform call, OpenStoreOnThis, with no result.
 */
namespace Skeleton.Mobile.Fenrilor.DependencyServices
{
    public interface IStoreLinker
    {
        void OpenStoreOnThis();
    }
}
