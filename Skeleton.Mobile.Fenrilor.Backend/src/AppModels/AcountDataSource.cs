/*
 * Enumerates account data sources, with two names sharing one value.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.AppModels
{
    public enum AcountDataSource
    {
        CurrentXmlFile,
        LastXmlFile,
        /// <summary>
        /// Equals CurrentXmlFile (0), so a switch cannot list both as cases.
        /// </summary>
        Online = CurrentXmlFile,
    }
}
