namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models
{
    public enum EventType
    {
        /// <summary>
        /// Programme item kinds: a single film, a film package, or an event.
        /// </summary>
        Film,
        FilmPackage,
        Event
    }
}
