/*
 * An empty class that has no members apart from a parameterless constructor.
 */
namespace Skeleton.Mobile.Fenrilor.Views.Abstract
{
    class ProgramTableViewModel
    {
        public ProgramTableViewModel()
        {
        }
    }
}
