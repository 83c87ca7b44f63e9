/*
 * Turns menu configuration records into menu view models sorted by Order, each carrying a deferred
 * page factory. GetMenu drops login entries when login may not be shown and resolves each entry's
 * font family from the application resources. It then asks GetPage for a factory chosen by item
 * type. The factories create the page only when invoked, logging a ModuleOpened analytics event
 * each time. Custom pages take their id from the item's Data, and the remaining types are
 * instantiated by reflection from the type map in GetTargetType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Fenrilor.Views.Interfaces;
using Skeleton.Mobile.Fenrilor.Views.LoginPages;
using Skeleton.Mobile.Framework.Error.Log;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Tools
{
    public static class MenuFactory
    {
        public static List<MenuItemViewModel> GetMenu(List<MenuItemData> menuObjects)
        {
            var result = new List<MenuItemViewModel>();

            foreach (var item in menuObjects)
            {
                // The three login entries are skipped only on iOS while
                // LoginConfig.IsTimeToShowLogin is false; on other platforms they always stay.
                if ((item.ItemType == MenuItemType.Login
                     || item.ItemType == MenuItemType.LoginChange
                     || item.ItemType == MenuItemType.LoginOverview)
                    && !(LoginConfig.IsTimeToShowLogin || Device.RuntimePlatform != Device.iOS))
                    continue;

                // FontFamily on the record holds a resource key, not a font name: the value found
                // under that key in Application.Current.Resources is stored as text.
                result.Add(new MenuItemViewModel
                {
                    Page = GetPage(item),
                    UpperSeparator = item.UpperSeparator,
                    FontFamily = Application.Current.Resources[item.FontFamily].ToString(),
                    ItemType = item.ItemType,
                    Icon = item.Icon,
                    Title = item.Title,
                    Selected = item.Selected,
                    Order = item.Order,
                    Data = item.Data,
                    ItemId = item.ItemId
                });
            }

            // OrderBy is stable, so items with equal Order keep their configuration order.
            return result.OrderBy(x => x.Order).ToList();
        }

        /// <summary>
        /// Returns a factory rather than a page, so each invocation builds a fresh page and nothing
        /// is created until the item is opened.
        /// </summary>
        private static Func<Page> GetPage(MenuItemData menuItem)
        {
            switch (menuItem.ItemType)
            {
                case MenuItemType.MyEvent:
                    return () =>
                    {
                        LogPageToAnalytics(menuItem);
                        return new MyEventListRootPage { PageId = menuItem.ItemId };

                    };

                case MenuItemType.PublicEvent:

                    return () =>
                    {
                        LogPageToAnalytics(menuItem);
                        return new PublicEventListPage {PageId = menuItem.ItemId};
                    };

                case MenuItemType.CustomPage:

                    return () =>
                    {
                        // Data must render as an integer page id, e.g. 7 or "7"; null Data becomes
                        // an empty string, which fails to parse.
                        var isParsed = int.TryParse(menuItem.Data?.ToString(), out var id);
                        if (isParsed)
                        {
                            LogPageToAnalytics(menuItem);
                            return new CustomPage(menuItem.Title, new CustomPageViewModel(id))
                                {PageId = menuItem.ItemId};
                        }

                        var message = "ERROR: MenuFactory - GetClick - CustomPage - nepodařilo se zjistit ID stránky!";
                        ErrorLog.Instance.StartAddRecord(ErrorTypes.Error, message);
                        // On a bad id the error is logged and the factory yields null instead of a
                        // page, with no analytics event, so the caller gets no page to show.
                        return null;
                    };

                default:
                    return () =>
                    {
                        LogPageToAnalytics(menuItem);

                        // The mapped type must derive from Page, implement IdPage and have a
                        // public parameterless constructor, because Activator builds it and the
                        // result is cast to both.
                        var result = (IdPage)Activator.CreateInstance(GetTargetType(menuItem.ItemType));
                        result.PageId = menuItem.ItemId;

                        return (Page)result;
                    };
            }
        }

        /// <summary>
        /// Maps each item type that GetPage builds by reflection to its page class; any type not
        /// listed here maps to null.
        /// </summary>
        private static Type GetTargetType(MenuItemType menuItemType)
        {
            switch (menuItemType)
            {
                case MenuItemType.FilmList:
                    return typeof(FilmListPage);
                case MenuItemType.Program:
                    return typeof(ProgramListRootPage);
                case MenuItemType.Map:
                    return typeof(MapPage);
                case MenuItemType.Login:
                    return typeof(LoginFenrilorPage);
                case MenuItemType.MySchedule:
                    return typeof(MyScheduleListRootPage);
                case MenuItemType.Accreditation:
                    return typeof(AccreditationListPage);
                case MenuItemType.Invitation:
                    return typeof(InvitationPage);
                case MenuItemType.TravelTransfer:
                    return typeof(TravelTransferListRootPage);
                case MenuItemType.HotelRoom:
                    return typeof(HotelStayListPage);
                case MenuItemType.Users:
                    return typeof(WhoIsHerePage);
                case MenuItemType.Settings:
                    return typeof(SettingsPage);
                case MenuItemType.USpace:
                    return typeof(AboutAppPage);
                case MenuItemType.News:
                    return typeof(NewsListPage);
                case MenuItemType.Overview:
                    return typeof(OverviewPage);
                case MenuItemType.Search:
                    return typeof(SearchPage);
                case MenuItemType.Venue:
                    return typeof(VenueListPage);
                // Login and LoginChange open different login pages: LoginChange goes to the
                // Eventive login page.
                case MenuItemType.LoginChange:
                    return typeof(LoginEventivePage);
                case MenuItemType.LoginOverview:
                    return typeof(LoginOverviewPage);
                default:
                    return null;
            }
        }

        private static void LogPageToAnalytics(MenuItemData menuItem)
        {
            // The enum member's name is the logged module type, so renaming a member changes the
            // analytics value.
            DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("ModuleOpened", FirebaseAnalyticsParameterName.ModuleType, menuItem.ItemType.ToString());
        }
    }
}
