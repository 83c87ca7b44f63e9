namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// Base of the ticketing types, so that XmlSerializer can read the list of them.
    /// </summary>
    public abstract class AbsTicketingType : ITicketingType
    {
        public int ID { get; set; }
    }
}
