/*
 * Builds toolbar icons as font glyphs. The four named helpers take a platform-specific font family
 * from the app resources and pass it to GetIcon. GetIcon adds the shared toolbar size and primary
 * text color.
 */
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Tools
{
    public static class ToolbarFontImageSourceFactory
    {
        public static FontImageSource GetAwesomeSolidIcon(string glyph) =>
            GetIcon(glyph, Application.Current.Resources["FontAwesomeSolidToolbar"] as OnPlatform<string>);

        public static FontImageSource GetAwesomeRegularIcon(string glyph) =>
            GetIcon(glyph, Application.Current.Resources["FontAwesomeRegularToolbar"] as OnPlatform<string>);

        public static FontImageSource GetAwesomeBrandsIcon(string glyph) =>
            GetIcon(glyph, Application.Current.Resources["FontAwesomeBrandsToolbar"] as OnPlatform<string>);

        public static FontImageSource GetMaterialIcon(string glyph) =>
            GetIcon(glyph, Application.Current.Resources["MaterialFontToolbar"] as OnPlatform<string>);

        public static FontImageSource GetIcon(string glyph, string fontFamily)
        {
            // The IconToolbarFontSize and PrimaryTextColor resources must hold a double and a
            // Color, or these casts throw.
            return new FontImageSource
            {
                Glyph = glyph,
                FontFamily = fontFamily,
                Size = (double) Application.Current.Resources["IconToolbarFontSize"],
                Color = (Color) Application.Current.Resources["PrimaryTextColor"]
            };
        }
    }
}
