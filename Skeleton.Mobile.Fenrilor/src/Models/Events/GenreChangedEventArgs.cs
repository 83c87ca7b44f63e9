/*
 * Event data carrying the genre picked from a filter list; the value is set once at construction.
 */
using System;
using Skeleton.Mobile.Fenrilor.Backend.Models;

namespace Skeleton.Mobile.Fenrilor.Models.Events
{
    public class GenreChangedEventArgs : EventArgs
    {
        private Genre selectedGenre;

        public GenreChangedEventArgs(Genre selectedGenre)
        {
            this.selectedGenre = selectedGenre;
        }

        public Genre SelectedGenre => selectedGenre;
    }
}
