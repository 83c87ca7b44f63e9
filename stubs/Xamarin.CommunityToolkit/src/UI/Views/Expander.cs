// Stands in for Xamarin.CommunityToolkit.UI.Views.Expander (package not served; Xamarin.Forms 5 has none).
// Only the members the app uses. A tap on the header flips IsExpanded, then runs Command; the content is
// made from ContentTemplate on the first expand and shown while expanded. The change is immediate: the
// animation lengths are kept but nothing is animated.
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class Expander : ContentView
    {
        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).SetContent(false));

        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander),
                propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).SetHeader((View)oldValue, (View)newValue));

        public static readonly BindableProperty ContentTemplateProperty =
            BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(Expander),
                propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).SetContent(true));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(Expander));

        public static readonly BindableProperty ExpandAnimationLengthProperty =
            BindableProperty.Create(nameof(ExpandAnimationLength), typeof(uint), typeof(Expander), 250u);

        public static readonly BindableProperty CollapseAnimationLengthProperty =
            BindableProperty.Create(nameof(CollapseAnimationLength), typeof(uint), typeof(Expander), 250u);

        private readonly StackLayout layout = new StackLayout { Spacing = 0 };
        private readonly TapGestureRecognizer headerTap = new TapGestureRecognizer();
        private View expandedContent;

        public Expander()
        {
            headerTap.Tapped += (sender, e) => OnHeaderTapped();
            base.Content = layout;
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public uint ExpandAnimationLength
        {
            get => (uint)GetValue(ExpandAnimationLengthProperty);
            set => SetValue(ExpandAnimationLengthProperty, value);
        }

        public uint CollapseAnimationLength
        {
            get => (uint)GetValue(CollapseAnimationLengthProperty);
            set => SetValue(CollapseAnimationLengthProperty, value);
        }

        /// <summary>
        /// Measures the expander again, e.g. after its content changed size.
        /// </summary>
        public void ForceUpdateSize()
        {
            layout.ForceLayout();
            InvalidateMeasure();
        }

        private void OnHeaderTapped()
        {
            if (!IsEnabled)
            {
                return;
            }

            IsExpanded = !IsExpanded;
            // Command runs with a null parameter. This stub has no CommandParameter, while the
            // toolkit's Expander passes its CommandParameter here.
            Command?.Execute(null);
        }

        private void SetHeader(View oldHeader, View newHeader)
        {
            if (oldHeader != null)
            {
                oldHeader.GestureRecognizers.Remove(headerTap);
                layout.Children.Remove(oldHeader);
            }

            if (newHeader != null)
            {
                newHeader.GestureRecognizers.Add(headerTap);
                layout.Children.Insert(0, newHeader);
            }
        }

        /// <summary>
        /// Makes the content from the template when first expanded (or again when the template
        /// changes) and shows it only while expanded.
        /// </summary>
        private void SetContent(bool templateChanged)
        {
            if (templateChanged && expandedContent != null)
            {
                layout.Children.Remove(expandedContent);
                expandedContent = null;
            }

            if (IsExpanded && expandedContent == null && ContentTemplate != null)
            {
                var template = ContentTemplate;
                while (template is DataTemplateSelector selector)
                {
                    template = selector.SelectTemplate(BindingContext, this);
                }

                expandedContent = (View)template?.CreateContent();
                if (expandedContent != null)
                {
                    layout.Children.Add(expandedContent);
                }
            }

            if (expandedContent != null)
            {
                expandedContent.IsVisible = IsExpanded;
            }

            ForceUpdateSize();
        }
    }
}
