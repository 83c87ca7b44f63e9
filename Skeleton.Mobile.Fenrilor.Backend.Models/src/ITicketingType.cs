namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// A way of getting tickets, told apart by its concrete type.
    /// </summary>
    public interface ITicketingType
    {
        int ID { get; set; }
    }
}
