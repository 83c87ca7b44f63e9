/*
 * Loads the people currently present, shows them in batches of 20 and filters them by search text.
 * LoadDataInternal fetches the people through WhoIsHereManager inside a ManagerAssistant scope,
 * wraps each one in an item view model and starts loading photos in the background. Four lists
 * share state: allItems holds everything, filteredItems holds the current search result,
 * showedfilteredItems holds the displayed prefix, and Items is the bound collection. SearchText
 * rebuilds filteredItems and resets the view to the first batch. LoadMoreCommand appends the next
 * batch until a short batch sets allLoaded.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Data;
using Skeleton.Mobile.Framework.Tools.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    internal class WhoIsHereViewModel : Framework.Controls.Forms.ViewModels.CancellationViewModel
    {
        #region fields

        /// <summary>
        /// Full list from the last successful load. It is never filtered in place.
        /// </summary>
        private List<WhoIsHereItemViewModel> allItems;
        /// <summary>
        /// The same instance as allItems when no search text is set, otherwise a new list built by
        /// Search.
        /// </summary>
        private List<WhoIsHereItemViewModel> filteredItems;
        /// <summary>
        /// The filtered items currently shown. Its Count is the offset LoadMore skips to.
        /// </summary>
        private List<WhoIsHereItemViewModel> showedfilteredItems;
        /// <summary>
        /// Becomes true once a batch returns fewer than BatchSize items, and is reset to false
        /// whenever the list is rebuilt.
        /// </summary>
        private bool allLoaded;
        private static int BatchSize = 20;

        #endregion

        #region constructor

        public WhoIsHereViewModel()
        {
            allLoaded = false;
            // CanExecute reads allLoaded, so the command reports false once the end of the list is
            // reached.
            LoadMoreCommand = new Command(() => LoadMore(), () => { return !allLoaded; });
        }

        protected override async Task<bool> LoadDataInternal()
        {
            await base.LoadDataInternal();

            // get items

            List<PersonHere> people = null;

            WhoIsHereManager whoIsHereManager = new WhoIsHereManager();

            SetBackgroundWorking(true, StringExtensions.LocalizeResx("WhoIsHere_Loading"));

            using (new ManagerAssistant(this, whoIsHereManager, StringExtensions.LocalizeResx("WhoIsHere_Loading"), true, false, true, true))
                people = await whoIsHereManager.GetPeopleHere();

            // A null result returns false and leaves the previous Items and lists untouched.
            if (people != null)
            {
                allItems = filteredItems = LoadItems(people);
                // ToList makes a separate list, so the later AddRange in LoadMore extends it
                // without changing filteredItems. For example, 45 people show 20 at first.
                showedfilteredItems = filteredItems.Take(BatchSize).ToList();
                Items = new ObservableRangeCollection<WhoIsHereItemViewModel>(showedfilteredItems);
                allLoaded = false;
                return true;
            }
            else
                return false;
        }

        private List<WhoIsHereItemViewModel> LoadItems(List<PersonHere> people)
        {
            List<WhoIsHereItemViewModel> items = new List<WhoIsHereItemViewModel>();

            foreach (PersonHere personHere in people)
                items.Add(new WhoIsHereItemViewModel(personHere));

            // Not awaited, so the items are returned at once while photos load one after another
            // on a thread-pool task.
            StartLoadPhoto(items);

            return items;
        }

        private void StartLoadPhoto(List<WhoIsHereItemViewModel> items)
        {
            Task.Run(async () => 
            {
                foreach (WhoIsHereItemViewModel item in items)
                    await item.LoadPhoto();
            });
        }

        #endregion

        #region properties

        private ObservableRangeCollection<WhoIsHereItemViewModel> items;
        public ObservableRangeCollection<WhoIsHereItemViewModel> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
                OnPropertyChanged("Items");
            }
        }

        /// <summary>
        /// The getter always returns null. So after a non-null value is set and the change is
        /// raised, a binding reads the selection back as null.
        /// </summary>
        public WhoIsHereItemViewModel SelectedItem
        {
            get
            {
                return null;
            }
            set
            {
                if (value != null)
                {
                    OnPropertyChanged("SelectedItem");
                }
            }
        }


        private string searchText;

        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                searchText = value;
                OnPropertyChanged("SearchText");

                // Before the first successful load, only the text is stored.
                if (allItems == null)
                    return;

                if (!String.IsNullOrEmpty(value))
                {
                    // Search reads the searchText field that was assigned above.
                    filteredItems = Search(allItems);
                }
                else
                {
                    filteredItems = allItems;
                }
                allLoaded = false;
                showedfilteredItems = filteredItems.Take(BatchSize).ToList();
                Items = new ObservableRangeCollection<WhoIsHereItemViewModel>(showedfilteredItems);
            }
        }

        private List<WhoIsHereItemViewModel> Search(List<WhoIsHereItemViewModel> items)
        {
            if (String.IsNullOrEmpty(searchText))
            {
                return items;
            }

            allLoaded = false;
            // Name is dereferenced directly and so must not be null. The other fields use ?.,
            // where a null gives a null int?, and null >= 0 is false, so the item does not match
            // on that field. For example, "eng" matches a Profession of "Engineer" regardless of
            // case.
            return items.Where(item => (item.Name.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0 || item.Country?.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0 ||
            item.Company?.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0 || item.Profession?.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0 ||
            item.Sector?.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0 || item.BadgeType?.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0)).ToList();
        }

        #endregion

        #region commands

        public ICommand LoadMoreCommand { get; private set; }

        private void LoadMore()
        {
            // With 45 filtered items and 20 shown, this takes items 20–39. The count is 20, so
            // allLoaded stays false. The next call takes 5 and sets it true. With exactly 40
            // items, a third call takes 0, which sets allLoaded and adds nothing.
            var loaded = filteredItems.Skip(showedfilteredItems.Count).Take(BatchSize).ToList();

            if (loaded.Count < BatchSize)
            {
                allLoaded = true;
            }
            else
            {
                allLoaded = false;
            }

            showedfilteredItems.AddRange(loaded);
            Items.AddRange(loaded);
        }

        #endregion
    }
}
