/*
 * Declares a platform query that returns an entry margin as a double.
 */
namespace Skeleton.Mobile.Fenrilor.DependencyServices
{
    public interface ITextWidth
    {
        double GetEntryMargin();
    }
}
