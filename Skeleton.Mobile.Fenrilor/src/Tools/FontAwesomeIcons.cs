namespace Skeleton.Mobile.Fenrilor.Tools
{
    /// <summary>
    /// Glyphs of the Font Awesome fonts used in code.
    /// </summary>
    public static class FontAwesomeIcons
    {
        public const string Star = "\uF005";
    }
}
