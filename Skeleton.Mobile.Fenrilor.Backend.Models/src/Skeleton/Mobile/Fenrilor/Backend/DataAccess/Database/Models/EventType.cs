/*
 * Three distinct event kinds; the three aliases reuse existing values rather than adding new ones.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public enum EventType
    {
        Film,
        FilmPackage,
        Event,
        PublicEvent = Event,
        Package = FilmPackage,
        FilmScreeningEvent = FilmPackage
    }
}
