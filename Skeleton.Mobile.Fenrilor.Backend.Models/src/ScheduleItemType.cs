namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// Kinds of items in my schedule; stored as numbers with reminders and sent as numbers in
    /// push messages, so values are only ever added at the end.
    /// </summary>
    public enum ScheduleItemType
    {
        None,
        Screening,
        PublicEvent,
        Event,
        HotelStay,
        Meeting,
        Transfer,
        Travel,
        MyEvent = Event
    }
}
