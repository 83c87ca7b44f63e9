/*
 * Lets code read a container's kind without knowing its subclass.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.Models.Filters
{
    public interface IFilterContainer
    {
        FilterContainerType Type { get; }
    }
}
