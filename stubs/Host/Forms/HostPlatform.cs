// Stands in for Xamarin.Forms' Android platform and activity (FormsAppCompatActivity, Platform and the page
// renderers): it loads the application and sends its lifecycle, keeps the modal pages over the main page, tells
// pages when they appear and disappear and gives them the screen's size as their renderers do, handles the back
// button, and shows the pages' alerts as the phone's dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Host.Phone;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Skeleton.Mobile.Fenrilor.Host.Forms
{
    public class HostPlatform : INavigation
    {
        private readonly UiThread ui;
        private readonly Dialogs dialogs;
        private readonly Size screen;
        private readonly List<Page> modals = new List<Page>();
        private List<Page> appeared = new List<Page>();

        public HostPlatform(UiThread ui, Dialogs dialogs, Size screen)
        {
            this.ui = ui;
            this.dialogs = dialogs;
            this.screen = screen;
        }

        public Application Application { get; private set; }

        /// <summary>
        /// Called for each page that has just appeared, after its size is set (the renderers the host gives
        /// to pages and views attach here).
        /// </summary>
        public event Action<Page> PageShown;

        /// <summary>
        /// The page on top: the last modal page, or else the main page.
        /// </summary>
        public Page Root => modals.Count > 0 ? modals[modals.Count - 1] : Application?.MainPage;

        /// <summary>
        /// As LoadApplication and the activity's start do: the platform takes the application's modal
        /// navigation, its pages' alerts go to the phone's dialogs, and the application is started. Runs on the
        /// UI thread.
        /// </summary>
        public void LoadApplication(Application application)
        {
            Application = application;
            application.NavigationProxy.Inner = this;
            application.PropertyChanged += (sender, e) =>
            {
                // A new main page replaces the whole screen, the modal pages with it.
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    modals.Clear();
                }
            };
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) =>
                dialogs.Show(args.Title, args.Message, false, b => args.SetResult(args.Accept != null && b == 0), args.Accept, args.Cancel));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) =>
            {
                string[] buttons = new[] { args.Destruction }.Concat(args.Buttons).Concat(new[] { args.Cancel }).Where(b => b != null).ToArray();
                dialogs.Show(args.Title, null, false, b => args.SetResult(b >= 0 ? buttons[b] : args.Cancel), buttons);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) =>
            {
                PendingDialog dialog = null;
                dialog = dialogs.Show(args.Title, args.Message, false, b => args.SetResult(b == 0 ? dialog.Entry : null), args.Accept, args.Cancel);
                dialog.Entry = args.InitialValue ?? string.Empty;
            });
            ui.Drained += SyncPages;
            application.SendStart();
        }

        /// <summary>
        /// The pages on screen from the root down: a flyout page shows its detail, or its flyout while presented;
        /// a navigation or tabbed page shows its current page.
        /// </summary>
        public IList<Page> ShownPages()
        {
            var pages = new List<Page>();
            for (Page page = Root; page != null; page = Inner(page, true))
            {
                pages.Add(page);
            }
            return pages;
        }

        /// <summary>
        /// The back button, as the Android platform sends it: first to the page on top; if that does not take
        /// it, a modal page is closed. Returns false when nothing took it, and the activity would finish.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (Root?.SendBackButtonPressed() == true)
            {
                return true;
            }
            if (modals.Count > 0)
            {
                PopModalAsync();
                return true;
            }
            return false;
        }

        /// <summary>
        /// As the renderers attach and detach: the pages no longer on screen disappear, the new ones appear
        /// and get the screen's size. A flyout page keeps both its flyout and its detail attached.
        /// </summary>
        private void SyncPages()
        {
            var now = new List<Page>();
            if (Root != null)
            {
                Attached(Root, now);
            }
            foreach (Page gone in appeared.Where(p => !now.Contains(p)).Reverse())
            {
                gone.SendDisappearing();
            }
            var shown = now.Where(p => !appeared.Contains(p)).ToList();
            appeared = now;
            foreach (Page page in shown)
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
            foreach (Page page in shown)
            {
                if (page is FlyoutPage flyoutPage)
                {
                    flyoutPage.BackButtonPressed -= CloseFlyout;
                    flyoutPage.BackButtonPressed += CloseFlyout;
                    ((IFlyoutPageController)flyoutPage).FlyoutBounds = new Rectangle(0, 0, screen.Width * 0.8, screen.Height);
                    ((IFlyoutPageController)flyoutPage).DetailBounds = new Rectangle(Point.Zero, screen);
                }
                // A page inside a page shown with it gets its size from that page.
                if (!shown.Contains(page.Parent))
                {
                    page.Layout(new Rectangle(Point.Zero, screen));
                }
                PageShown?.Invoke(page);
            }
        }

        /// <summary>
        /// As the flyout page's renderer: back closes the open flyout drawer.
        /// </summary>
        private static void CloseFlyout(object sender, BackButtonPressedEventArgs e)
        {
            var flyoutPage = (FlyoutPage)sender;
            if (flyoutPage.IsPresented && !((IFlyoutPageController)flyoutPage).ShouldShowSplitMode)
            {
                flyoutPage.IsPresented = false;
                e.Handled = true;
            }
        }

        private static void Attached(Page page, List<Page> pages)
        {
            pages.Add(page);
            if (page is FlyoutPage flyoutPage && flyoutPage.Flyout != null)
            {
                Attached(flyoutPage.Flyout, pages);
            }
            Page inner = Inner(page, false);
            if (inner != null)
            {
                Attached(inner, pages);
            }
        }

        private static Page Inner(Page page, bool shown)
        {
            switch (page)
            {
                case FlyoutPage flyoutPage:
                    return shown && flyoutPage.IsPresented ? flyoutPage.Flyout : flyoutPage.Detail;
                case NavigationPage navigationPage:
                    return navigationPage.CurrentPage;
                case TabbedPage tabbedPage:
                    return tabbedPage.CurrentPage;
                case CarouselPage carouselPage:
                    return carouselPage.CurrentPage;
                default:
                    return null;
            }
        }

        #region INavigation: the modal pages, as the Android platform keeps them

        public IReadOnlyList<Page> ModalStack => modals.ToList();

        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            modals.Add(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            Page page = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            return Task.FromResult(page);
        }

        public void InsertPageBefore(Page page, Page before) => throw Global();

        public Task<Page> PopAsync() => throw Global();

        public Task<Page> PopAsync(bool animated) => throw Global();

        public Task PopToRootAsync() => throw Global();

        public Task PopToRootAsync(bool animated) => throw Global();

        public Task PushAsync(Page page) => throw Global();

        public Task PushAsync(Page page, bool animated) => throw Global();

        public void RemovePage(Page page) => throw Global();

        private static Exception Global() => new InvalidOperationException("Global navigation is not supported on Android, please use a NavigationPage.");

        #endregion
    }
}
