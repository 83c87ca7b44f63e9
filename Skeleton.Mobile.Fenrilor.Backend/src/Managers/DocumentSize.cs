namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public enum DocumentSize
    {
        Small,
        Normal,
        Tiny,
        Big,
        /// <summary>
        /// As large as the display.
        /// </summary>
        HighResolution,
        Middle = Normal,
        Large = Big
    }
}
