namespace Skeleton.Mobile.Framework.Controls.Forms.Pages
{
    /// <summary>
    /// Orientation of a page, taken from its allocated size.
    /// </summary>
    public enum OrientationMode
    {
        Portrait,
        Landscape
    }
}
