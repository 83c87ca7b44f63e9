/*
 * Describes where the app should navigate after an outside trigger such as a notification or a
 * language switch. A NavigationBundle carries a numeric action Type, optional page Data, and an
 * optional nested Bundle. A two-level bundle therefore names an outer action and an inner page
 * step. The factory builds such bundles from notification data.
 */
using System.Collections.Generic;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Views;

namespace Skeleton.Mobile.Fenrilor.Tools
{
    public class NavigationBundle
    {
        /// <summary>
        /// Inner step; the factory methods here set it for notifications and leave it null for a
        /// language change.
        /// </summary>
        public NavigationBundle Bundle { get; set; }

        // 0 - Otevři stránku, 1 - Otevři stránku do záložky, 2 - Change language
        public int Type { get; set; }

        public Dictionary<string, object> Data { get; set; }
    }

    internal static class NavigationBundleFactory
    {
        public static NavigationBundle BundleFromNotification(FenrilorNotificationData notification)
        {
            if (notification == null)
            {
                return null;
            }

            NavigationBundle result = null;

            switch (notification.MessageType)
            {
                case NotificationMessageType.EventReminder:
                    // A reminder needs both the entity id and its event type to locate the
                    // schedule item; if either is missing, no bundle is built and null is
                    // returned.
                    if (notification.EntityId != null && notification.EventType != null)
                    {
                        // Outer Type 1 targets a tab, and the inner Type 0 opens the schedule page
                        // with that item's data.
                        result = new NavigationBundle
                        {
                            Type = 1,
                            Bundle = new NavigationBundle
                            {
                                Type = 0,
                                Data = MyScheduleListRootPage.GetBundleData(
                                    notification.EntityId.Value, notification.EventType.Value)
                            }
                        };
                    }

                    break;

                case NotificationMessageType.News:
                    if (notification.EntityId != null)
                    {
                        // For news the outer action is a plain page open, with the inner step
                        // carrying the news item's data.
                        result = new NavigationBundle
                        {
                            Type = 0,
                            Bundle = new NavigationBundle
                            {
                                Type = 0,
                                Data = NewsListPage.GetBundleData(notification.EntityId.Value)
                            }
                        };
                    }

                    break;
            }

            // Message types other than EventReminder and News also yield null.
            return result;
        }

        public static NavigationBundle BundleLanguageChanged()
        {
            // Carries only the action code; Data and Bundle stay null.
            return new NavigationBundle {Type = 2};
        }
    }
}
