namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// Base of the items in the signed-in user's data.
    /// </summary>
    public abstract class FenrilorPrivateItem
    {
        public int Id { get; set; }
    }
}
