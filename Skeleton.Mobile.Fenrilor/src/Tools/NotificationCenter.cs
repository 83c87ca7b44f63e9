using System;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.Views.Interfaces;
using static Skeleton.Mobile.Fenrilor.Views.RootPage;

namespace Skeleton.Mobile.Fenrilor.Tools
{
    /// <summary>
    /// Routes incoming notification data to in-app subscribers.
    /// </summary>
    public class NotificationCenter
    {
        public event EventHandler<FenrilorNotificationData> NewPostCreated;

        public void ShowNewPost(FenrilorNotificationData notification)
        {
            NewPostCreated?.Invoke(this, notification);
        }

        /// <summary>
        /// Every event type currently gets a reminder. A null payload is also allowed to show.
        /// </summary>
        public bool CanShowNotification(FenrilorNotificationData data)
        {
            if (data == null)
            {
                return true;
            }

            switch (data.EventType)
            {
                default:
                    // Eventy mají stále připomenutí
                    return true;
            }
        }

        /// <summary>
        /// Only News messages are handled here. Other message types are ignored in this path.
        /// </summary>
        public async void ProcessNotification(FenrilorNotificationData data)
        {
            // Pokud je přijatá zpráva typu Nová data, tak nám nepřišla notifikace jako taková a je poslaná
            // přímo do aplikace (foreground) - v tomto případě proto fungujeme "ručně".
            if (data.MessageType == NotificationMessageType.News)
            {
                App.NotificationCenter.ShowNewPost(data);
            }
        }
    }
}
