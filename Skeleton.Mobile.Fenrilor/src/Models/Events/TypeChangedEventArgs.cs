/*
 * Event data carrying the public-event type picked from a filter list, fixed once at construction.
 */
using System;
using Skeleton.Mobile.Fenrilor.Backend.Models;

namespace Skeleton.Mobile.Fenrilor.Models.Events
{
    public class TypeChangedEventArgs : EventArgs
    {
        private PublicEventType selectedType;

        public TypeChangedEventArgs(PublicEventType selectedType)
        {
            this.selectedType = selectedType;
        }

        public PublicEventType SelectedType => selectedType;
    }
}
