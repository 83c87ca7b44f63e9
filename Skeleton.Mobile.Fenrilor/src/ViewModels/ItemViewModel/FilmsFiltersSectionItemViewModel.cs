/*
 * A read-only wrapper that exposes a section's name, its film count as text and its colour
 * converted for Xamarin.Forms, plus the section itself.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Controls.Forms.Extensions;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    class FilmsFiltersSectionItemViewModel
    {
        private Section model;

        public FilmsFiltersSectionItemViewModel(Section section)
        {
            this.model = section;
        }

        public string DisplayName => model.DisplayName;

        public string FilmCount => model.FilmCount.ToString();

        /// <summary>
        /// Converted on every read; nothing is cached.
        /// </summary>
        public Color Color => model.Color.GetColorFromPortableColor();

        public Section Model => model;
    }
}
