using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Inputs
{
    /// <summary>
    /// Label whose text may hold web links; a tap opens the first link of the text. LinkTextColor
    /// is the colour the platform gives the links.
    /// </summary>
    public class HyperLinkLabel : Label
    {
        public static readonly BindableProperty LinkTextColorProperty = BindableProperty.Create(nameof(LinkTextColor), typeof(Color), typeof(HyperLinkLabel), Color.Default);

        private static readonly Regex LinkRegex = new Regex(@"(https?://|www\.)[^\s<>""]+", RegexOptions.IgnoreCase);

        public HyperLinkLabel()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OpenLink) });
        }

        public Color LinkTextColor
        {
            get { return (Color)GetValue(LinkTextColorProperty); }
            set { SetValue(LinkTextColorProperty, value); }
        }

        private void OpenLink()
        {
            var match = LinkRegex.Match(Text ?? string.Empty);

            if (match.Success)
            {
                var link = match.Value.TrimEnd('.', ',', ';', ':', ')', '!', '?');
                Xamarin.Forms.Device.OpenUri(new Uri(link.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "http://" + link : link));
            }
        }
    }
}
