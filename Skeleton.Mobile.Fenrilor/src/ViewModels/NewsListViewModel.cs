/*
 * Shows the news list: cached news are wrapped in NewsItemViewModel objects and published through
 * FilteredItems, then an update replaces them only when the new list differs item by item. Photos
 * load on a background task that honours the base cancellation token. A custom-page update is
 * started without waiting and kept in customPagesUpdateTask, which navigation to a detail page
 * awaits first. When built with a detailId, loading forces a news update and then opens that item
 * once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.ViewModels.Abstract;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    internal class NewsListViewModel : CancellationViewModel
    {
        /// <summary>
        /// Assigned by LoadData and Reload and read by both GoToDetail overloads, so navigation
        /// must not run before LoadData has set it.
        /// </summary>
        private Task customPagesUpdateTask;
        /// <summary>
        /// Cleared after the first navigation, so later loads do not open the same detail again.
        /// </summary>
        private int? detailId;

        public NewsListViewModel(int? detailId = null)
        {
            this.items = new List<NewsItemViewModel>();
            this.FilteredItems = new ObservableCollection<NewsItemViewModel>(this.items);

            this.ReloadCommand = new Command(this.Reload);

            this.detailId = detailId;
        }

        protected override async Task<bool> LoadDataInternal()
        {
            await base.LoadDataInternal();
            await LoadData();

            return true;
        }
        private async Task LoadData()
        {
            List<News> news = await DataManager.GetNews();
            // With a detail target the cached list is not shown; a forced update runs first, so
            // items is rebuilt from updated data before GoToDetail searches it.
            if (this.detailId != null)
            {
                SetBackgroundWorking(true, "NewsList_Loading".LocalizeResx());
                await UpdateNews(true, false);
                SetBackgroundWorking(false);
            }
            else if (news != null && news.Count > 0)
            {
                SetBackgroundWorking(true, "NewsList_Loading".LocalizeResx());
                // Cached news appear at once and photos start loading before the non-forced
                // update, which swaps the list only if it changed.
                this.items = this.LoadItems(news);
                this.FilteredItems = new ObservableCollection<NewsItemViewModel>(items);

                StartLoadPhotos();
                await UpdateNews(false, false);
                await Task.Yield();
                SetBackgroundWorking(false);
            }
            else
            {
                SetBackgroundWorking(true, "NewsList_Loading".LocalizeResx());
                await UpdateNews(false, false);
                SetBackgroundWorking(false);
            }

            // Not awaited: the list is usable while custom pages update, and GoToDetail waits on
            // this task instead.
            this.customPagesUpdateTask = this.UpdateNewsCustomPages(false);

            if (this.detailId != null)
            {
                await GoToDetail(this.detailId.Value);
                this.detailId = null;
            }
        }

        /// <summary>
        /// When ListsEqual finds no difference, the current items, their loaded photos and the
        /// current filter are kept.
        /// </summary>
        private async Task UpdateNews(bool force, bool showErrorDialog = false)
        {
            await InitApp.CheckForUpdateNews(DateTime.Now, force, showErrorDialog);

            // refresh lists etc.
            List<NewsItemViewModel> newItems = this.LoadItems(await DataManager.GetNews());
            if (!ListsEqual(newItems, this.items))
            {
                items = newItems;
                if (this.items != null)
                {
                    this.FilteredItems = new ObservableCollection<NewsItemViewModel>(this.items);
                }
                StartLoadPhotos();
            }
        }

        #region Helper methods

        /// <summary>
        /// Compares by position using each item's Equals, so reordering counts as a change: [A, B]
        /// against [B, A] fails at index 0. Both lists must be non-null.
        /// </summary>
        private bool ListsEqual(List<NewsItemViewModel> l1, List<NewsItemViewModel> l2)
        {
            if (l1.Count != l2.Count)
            {
                return false;
            }
            for (int i = 0; i < l1.Count; i++)
            {
                if (!l1[i].Equals(l2[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Loads items (asynch cant be in constructor)
        /// </summary>
        private List<NewsItemViewModel> LoadItems(List<News> news)
        {
            // Never returns null: null or empty input gives an empty list, otherwise one view
            // model per entry in the same order.
            List<NewsItemViewModel> helper = new List<NewsItemViewModel>();
            if (news != null && news.Count > 0)
            {
                foreach (var item in news)
                {
                    helper.Add(new NewsItemViewModel(item));
                }
            }
            return helper;
        }

        private async Task UpdateNewsCustomPages(bool showErrorDialog = false)
        {
            // Always forced; only the error-dialog flag differs between the initial load (false)
            // and Reload (true).
            await InitApp.CheckForUpdateNewsCustomPages(DateTime.Now, true, showErrorDialog);
        }

        #endregion

        private void StartLoadPhotos()
        {
            int size = NewsManager.Instance.DefaultPictureSize;
            // Not awaited; the loop reads the items list once at its start, so a later UpdateNews
            // starts a separate loop over the new list.
            Task.Run(async () =>
            {
                if (this.items != null)
                {
                    foreach (var item in this.items)
                    {
                        // Items already handled keep their photos; items without a DocumentId are
                        // skipped.
                        if (base.CancelToken.IsCancellationRequested)
                        {
                            break;
                        }

                        if (item.DocumentId != null)
                        {
                            item.Photo = await NewsManager.Instance.GetNewsPhoto(item.DocumentId.Value, item.DocumentHash, size, base.CancelToken);
                        }
                    }

                    // Runs after the loop, also after cancellation, and publishes all items rather
                    // than a search result.
                    this.FilteredItems = new ObservableCollection<NewsItemViewModel>(this.items);
                }
            });
        }

        /// <summary>
        /// Returns null only when items is null and copies all items for empty text. Otherwise it
        /// keeps items whose Title or Perex contains the text, ignoring case under the current
        /// culture, e.g. "vote" matches the title "Voters meet".
        /// </summary>
        private ObservableCollection<NewsItemViewModel> Search(List<NewsItemViewModel> items)
        {
            if (this.items == null)
            {
                return null;
            }

            if (String.IsNullOrEmpty(this.searchText))
            {
                return new ObservableCollection<NewsItemViewModel>(this.items);
            }

            // A null Perex yields null >= 0, which is false, so such items can match by title
            // only.
            return new ObservableCollection<NewsItemViewModel>(
                items.Where(item => (item.Title.IndexOf(this.searchText, StringComparison.CurrentCultureIgnoreCase) >= 0) ||
                            (item.Perex?.IndexOf(this.searchText, StringComparison.CurrentCultureIgnoreCase) >= 0)).ToList());
        }

        private async Task GoToDetail(NewsItemViewModel itemViewModel)
        {
            // Waits for the custom-page update so the detail page can read the updated HTML.
            if (!this.customPagesUpdateTask.IsCompleted)
            {
                SetBackgroundWorking(true);
                await this.customPagesUpdateTask;
                SetBackgroundWorking(false);
            }
            // The detail view model gets CustomPageId, while the analytics event logs the news Id.
            FenrilorPage.SafeGoToPage(new CustomPage(itemViewModel.Title, new NewsDetailViewModel(itemViewModel.CustomPageId)));
            DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent(
                "DetailPageOpened", 
                new Dictionary<string, string>()
                {
                    { FirebaseAnalyticsParameterName.ModuleType, MenuItemType.News.ToString() },
                    { FirebaseAnalyticsParameterName.ItemId, itemViewModel.Id.ToString() }
                });
        }

        private async Task GoToDetail(int newsId)
        {
            if (!this.customPagesUpdateTask.IsCompleted)
            {
                SetBackgroundWorking(true);
                await this.customPagesUpdateTask;
            }
            
            // SingleOrDefault gives null when no item has the id and throws when several do.
            // Without a match nothing opens, but the event is still logged.
            NewsItemViewModel itemViewModel = this.items.Where(a => a.Id == newsId).SingleOrDefault();
            if (itemViewModel != null)
            {
                FenrilorPage.SafeGoToPage(new CustomPage(itemViewModel.Title, new NewsDetailViewModel(itemViewModel.CustomPageId)));
            }
            DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent(
                "DetailPageOpened",
                new Dictionary<string, string>()
                {
                    { FirebaseAnalyticsParameterName.ModuleType, MenuItemType.News.ToString() },
                    { FirebaseAnalyticsParameterName.ItemId, newsId.ToString() }
                });
            // Runs on every path, including when the indicator was never switched on because the
            // task had already finished.
            SetBackgroundWorking(false);
        }

        #region Commands

        public ICommand ReloadCommand { get; private set; }
        /// <summary>
        /// async void as a Command action: it awaits the forced update with error dialogs and
        /// restarts the custom-page update without awaiting it. Clearing the search then
        /// republishes all items through the SearchText setter.
        /// </summary>
        private async void Reload()
        {
            await UpdateNews(true, true);
            this.customPagesUpdateTask = this.UpdateNewsCustomPages(true);

            this.SearchText = String.Empty;
            this.IsRefreshing = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The unfiltered list; FilteredItems is always a new collection built from it, or null
        /// from Search.
        /// </summary>
        List<NewsItemViewModel> items;
        ObservableCollection<NewsItemViewModel> filteredItems;
        public ObservableCollection<NewsItemViewModel> FilteredItems
        {
            get { return filteredItems; }
            set
            {
                this.filteredItems = value;
                this.OnPropertyChanged("FilteredItems");
            }
        }

        public NewsItemViewModel SelectedItem
        {
            // Always null, so bindings never read a selection back; only non-null values start
            // navigation, and that call is not awaited.
            get { return null; }
            set 
            {
                if (value != null)
                {
                    this.GoToDetail(value);
                    this.OnPropertyChanged("SelectedItem");
                }
            }
        }

        string searchText;
        public string SearchText
        {
            get { return this.searchText; }
            set
            {
                this.searchText = value;
                this.OnPropertyChanged("SearchText");

                // Empty text restores all items, but only when items is non-null; otherwise
                // FilteredItems stays unchanged.
                if (!String.IsNullOrEmpty(value))
                {
                    this.FilteredItems = this.Search(this.items);
                }
                else if (this.items != null)
                {
                    this.FilteredItems = new ObservableCollection<NewsItemViewModel>(this.items);
                }
            }
        }

        bool isRefreshing;
        public bool IsRefreshing
        {
            get { return this.isRefreshing; }
            set
            {
                this.isRefreshing = value;
                this.OnPropertyChanged("IsRefreshing");
            }
        }
        #endregion
    }
}
