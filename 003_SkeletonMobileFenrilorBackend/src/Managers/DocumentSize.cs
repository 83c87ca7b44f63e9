namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public enum DocumentSize
    {
        Small,
        Normal,
        Tiny,
        Big
    }
}
