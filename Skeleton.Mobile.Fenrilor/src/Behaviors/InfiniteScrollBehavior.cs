/*
 * Runs a bound LoadMoreCommand when a ListView shows an item near the end of its items, ahead of
 * the last row. OnAttachedTo hooks the list's ItemAppearing and BindingContextChanged events, and
 * OnDetachingFrom unhooks both. Each binding context change is copied onto the behavior, so
 * LoadMoreCommand binds against the list's view model.
 */
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Behaviors
{
    public class InfiniteScrollBehavior : Behavior<ListView>
    {
        /// <summary>
        /// How far from the end of the list the item that triggers loading sits.
        /// </summary>
        private static int PreLoadNumber = 3;

        public static readonly BindableProperty LoadMoreCommandProperty =
        BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(InfiniteScrollBehavior));

        public ICommand LoadMoreCommand
        {
            get { return (ICommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }

        public ListView AssociatedObject
        {
            get;
            private set;
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            bindable.BindingContextChanged += Bindable_BindingContextChanged;
            bindable.ItemAppearing += InfiniteListView_ItemAppearing;
        }

        void Bindable_BindingContextChanged(object sender, System.EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= Bindable_BindingContextChanged;
            bindable.ItemAppearing -= InfiniteListView_ItemAppearing;
        }

        void InfiniteListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // If ItemsSource is not an IList, nothing is loaded.
            var items = AssociatedObject.ItemsSource as IList;
            if (items != null)
            {
                // With 20 items the trigger is index 17, the third from last. The count check
                // keeps that index from going negative, and the item match is by reference.
                if (items.Count >= 3)
                    if (e.Item == items[items.Count - PreLoadNumber])
                    {
                        // Nothing runs when no command is bound or CanExecute returns false.
                        if (LoadMoreCommand != null && LoadMoreCommand.CanExecute(null))
                        {
                            LoadMoreCommand.Execute(null);
                        }
                    }
            }
        }
    }
}
