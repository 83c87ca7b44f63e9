/*
 * Builds the festival program section of the overview page in code. It creates a centered label
 * for an empty program, a stack whose rows come from the bound FestivalProgramItems through a
 * template selector, and a right-aligned link label that runs ShowMoreFestivalProgramCommand when
 * tapped. Every binding resolves against the binding context the returned layout inherits.
 * Resources are looked up in the page first and then in the application, and texts come from
 * TranslateExtension.
 */
using System.Linq;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    public partial class OverviewPage : FenrilorPage
    {
        private sealed partial class FestivalProgramTemplate
        {
            /// <summary>
            /// The elements whose resources are searched before the application's: the page.
            /// </summary>
            private readonly object[] parentValues;

            public FestivalProgramTemplate(OverviewPage page)
            {
                // Storing the page lets FindResource search its resources before falling back to
                // the application's.
                parentValues = new object[] { page };
            }

            internal object LoadDataTemplate()
            {
                var emptyLabel = new Label()
                {
                    Text = Translate("Overview_FestivalProgramEmpty"),
                    Margin = (Thickness)FindResource("DefaultMargin"),
                    TextColor = (Color)FindResource("PrimaryBackgroundTextColor"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                };
                // The empty label and the link label use two separate flags, so whether exactly
                // one of them is visible depends on the bound object keeping those flags opposite.
                emptyLabel.SetBinding(VisualElement.IsVisibleProperty, "IsFestivalProgramEmpty");

                var programItems = new StackLayout()
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                };
                programItems.SetBinding(BindableLayout.ItemsSourceProperty, "FestivalProgramItems");
                // The selector is looked up once and assigned directly, not bound, so later
                // resource changes do not reach it.
                programItems.SetValue(BindableLayout.ItemTemplateSelectorProperty, FindResource("newProgramItemDataTemplateSelector"));

                var showMoreTap = new TapGestureRecognizer();
                showMoreTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowMoreFestivalProgramCommand");

                // The right and bottom margins are cast to double, so DefaultMarginValue must hold
                // a double or the cast throws.
                var showMoreLabel = new Label()
                {
                    Text = Translate("Overview_GoToFestivalProgram"),
                    Style = (Style)FindResource("LinkLabelStyle"),
                    HorizontalTextAlignment = TextAlignment.End,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness()
                    {
                        Left = 0,
                        Top = 0,
                        Right = (double)FindResource("DefaultMarginValue"),
                        Bottom = (double)FindResource("DefaultMarginValue"),
                    },
                    GestureRecognizers =
                    {
                        showMoreTap,
                    },
                };
                showMoreLabel.SetBinding(VisualElement.IsVisibleProperty, "IsFestivalProgramNotEmpty");

                return new StackLayout()
                {
                    Children =
                    {
                        emptyLabel,
                        programItems,
                        showMoreLabel,
                    },
                };
            }

            private static string Translate(string key)
            {
                // The extension is called directly with no service provider, and its result is
                // cast to string.
                return (string)((IMarkupExtension)new TranslateExtension() { Text = key }).ProvideValue(null);
            }

            private object FindResource(string key)
            {
                // Only VisualElement entries are searched, in array order, and the first
                // dictionary holding the key wins.
                foreach (var parent in parentValues.OfType<VisualElement>())
                {
                    if (parent.Resources != null && parent.Resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }

                // When no parent has the key, the application's dictionary indexer is used, which
                // throws KeyNotFoundException for an unknown key.
                return Application.Current.Resources[key];
            }
        }
    }
}
