/*
 * Event data carrying the public-event tag picked from a filter list, fixed once at construction.
 */
using System;
using Skeleton.Mobile.Fenrilor.Backend.Models;

namespace Skeleton.Mobile.Fenrilor.Models.Events
{
    public class TagChangedEventArgs : EventArgs
    {
        private PublicEventTag selectedTag;

        public TagChangedEventArgs(PublicEventTag selectedTag)
        {
            this.selectedTag = selectedTag;
        }

        public PublicEventTag SelectedTag => selectedTag;
    }
}
