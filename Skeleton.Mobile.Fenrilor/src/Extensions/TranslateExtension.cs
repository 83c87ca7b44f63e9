using System;
using Skeleton.Mobile.Fenrilor.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Extensions
{
    /// <summary>
    /// Text of a resx key in the application language, e.g. {extensions:Translate Text=Menu_Map}
    /// or {extensions:Translate Menu_Map}. Needs no service provider, so code may call it with null.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Text.LocalizeResx();
        }
    }
}
