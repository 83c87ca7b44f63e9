/*
 * Event data carrying the selected section, which is set once in the constructor and then only
 * read.
 */
using System;
using Skeleton.Mobile.Fenrilor.Backend.Models;

namespace Skeleton.Mobile.Fenrilor.Models.Events
{
    public class SectionChangedEventArgs : EventArgs
    {
        private Section selectedSection;

        public SectionChangedEventArgs(Section selectedSection)
        {
            this.selectedSection = selectedSection;
        }

        public Section SelectedSection => selectedSection;
    }
}
