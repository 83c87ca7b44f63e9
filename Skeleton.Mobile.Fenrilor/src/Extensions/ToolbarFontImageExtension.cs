using System;
using Skeleton.Mobile.Fenrilor.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Extensions
{
    /// <summary>
    /// Toolbar icon drawn from a font glyph, in the size and colour of the other toolbar icons.
    /// </summary>
    public class ToolbarFontImageExtension : IMarkupExtension<ImageSource>
    {
        public string Glyph { get; set; }

        public string FontFamily { get; set; }

        public ImageSource ProvideValue(IServiceProvider serviceProvider)
        {
            return ToolbarFontImageSourceFactory.GetIcon(Glyph, FontFamily);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
