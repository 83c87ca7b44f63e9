/*
 * Places the given list view under a centred label in one grid, and shows the label exactly while
 * the list's ItemsSource is null or yields no items. It follows three kinds of change. A new
 * ListView swaps the grid child and its PropertyChanged subscription. A new ItemsSource swaps the
 * collection subscription. A change inside an observable collection checks for emptiness again.
 * Sources that don't raise CollectionChanged are checked only when they are assigned.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Lists
{
    /// <summary>
    /// Holds a list view and shows EmptyText over it while the list has no items.
    /// </summary>
    [ContentProperty(nameof(ListView))]
    public class EmptyLabelListView : ContentView
    {
        public static readonly BindableProperty EmptyTextProperty = BindableProperty.Create(nameof(EmptyText), typeof(string), typeof(EmptyLabelListView), null);

        public static readonly BindableProperty ListViewProperty = BindableProperty.Create(nameof(ListView), typeof(ListView), typeof(EmptyLabelListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((EmptyLabelListView)bindable).OnListViewChanged((ListView)oldValue, (ListView)newValue));

        private readonly Grid grid;

        private readonly Label emptyLabel;

        /// <summary>
        /// Holds the collection currently subscribed to, so the handler can be detached from it,
        /// and not from the new one, when the source or the list view changes.
        /// </summary>
        private INotifyCollectionChanged observedItems;

        public EmptyLabelListView()
        {
            emptyLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = false
            };
            emptyLabel.SetBinding(Label.TextProperty, new Binding(nameof(EmptyText), source: this));

            grid = new Grid { Children = { emptyLabel } };
            Content = grid;
        }

        public string EmptyText
        {
            get { return (string)GetValue(EmptyTextProperty); }
            set { SetValue(EmptyTextProperty, value); }
        }

        public ListView ListView
        {
            get { return (ListView)GetValue(ListViewProperty); }
            set { SetValue(ListViewProperty, value); }
        }

        private void OnListViewChanged(ListView oldListView, ListView newListView)
        {
            if (oldListView != null)
            {
                oldListView.PropertyChanged -= ListView_PropertyChanged;
                grid.Children.Remove(oldListView);
            }

            if (newListView != null)
            {
                newListView.PropertyChanged += ListView_PropertyChanged;
                // The list is inserted at index 0 so the label, added in the constructor, stays
                // later among the grid's children and is drawn over the list.
                grid.Children.Insert(0, newListView);
            }

            ObserveItems();
        }

        private void ListView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ListView inherits this property from ItemsView<Cell>, so matching its name
            // identifies a change of ItemsSource.
            if (e.PropertyName == ItemsView<Cell>.ItemsSourceProperty.PropertyName)
            {
                ObserveItems();
            }
        }

        private void ObserveItems()
        {
            if (observedItems != null)
            {
                observedItems.CollectionChanged -= Items_CollectionChanged;
            }

            observedItems = ListView?.ItemsSource as INotifyCollectionChanged;

            if (observedItems != null)
            {
                observedItems.CollectionChanged += Items_CollectionChanged;
            }

            UpdateEmptyLabel();
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateEmptyLabel();
        }

        private void UpdateEmptyLabel()
        {
            IEnumerable items = ListView?.ItemsSource;
            // Only the first element is asked for, so a large or lazy source is not walked in
            // full. For example, an empty ObservableCollection shows the label, and adding one
            // item hides it through Items_CollectionChanged.
            emptyLabel.IsVisible = items == null || !items.GetEnumerator().MoveNext();
        }
    }
}
