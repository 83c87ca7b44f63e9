namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// The user's own event, as listed in the account data.
    /// </summary>
    public class MyEvent : Event
    {
    }
}
