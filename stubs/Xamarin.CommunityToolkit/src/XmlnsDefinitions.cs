// Stands in for the XmlnsDefinition attributes of the Xamarin.CommunityToolkit package (not served),
// so that XAML names its types through the toolkit's xmlns.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Behaviors")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
