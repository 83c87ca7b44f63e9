/*
 * Wraps a FenrilorItem for display as a film or event row. It exposes the title, a description
 * that prefers the short text, and, only for film-typed items, comma-joined director and actor
 * lists. The constructor starts a fire-and-forget load that fills up to five section colors and
 * then raises a Sections change. The photo is not loaded by the constructor: a caller must await
 * LoadPhoto, which fetches the first non-null photo at middle size and notifies bindings through
 * the Photo setter.
 */
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Framework.Controls.Forms.Extensions;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Fenrilor.Tools;
using System.Collections.Generic;
using System.Linq;
using System;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    class FilmItemViewModel : BackgroundViewModel, IPhotoItemViewModel
    {
        #region Props
        private byte[] photo;
        /// <summary>
        /// Fixed at five slots. Slots with no matching section keep the default Color value.
        /// </summary>
        private Color[] colors = new Color[5];

        public EventType Type { get; }

        public int Id => model.SystemId;

        public string Title => model.MainTitle;

        public string Description => model.DescriptionShort ?? model.Description;

        public FenrilorItem Model => model;

        public string Directors
        {
            get
            {
                if (Type == EventType.Film)
                {
                    // Only reached when Type is Film, so the model is expected to be a Film here;
                    // otherwise film is null and the next line throws.
                    Film film = model as Film;
                    // The lifted comparison is false when Directors is null, so a missing list and
                    // an empty list both give null.
                    if (film.Directors?.Count > 0)
                        return string.Join(", ", film.Directors);
                    else
                        return null;
                }
                else
                    return null;
            }
        }

        public string Actors
        {
            get
            {
                if (Type == EventType.Film)
                {
                    Film film = model as Film;
                    if (film.Actors?.Count > 0)
                        return string.Join(", ", film.Actors);
                    else
                        return null;
                }
                else
                    return null;
            }
        }

        public byte[] Photo
        {
            get
            {
                return photo;
            }
            set
            {
                photo = value;
                OnPropertyChanged(nameof(Photo));
            }
        }

        public Color[] Sections => colors;
        #endregion

        #region Fields
        private FenrilorItem model;
        private FilmManager filmManager;
        #endregion

        public FilmItemViewModel(FenrilorItem model, EventType type)
        {
            this.model = model;
            Type = type;
            filmManager = new FilmManager();
            LoadSectionColors();
        }

        public async Task LoadPhoto()
        {
            // The null-conditional count makes a null Photos list skip the fetch, just as an empty
            // list does.
            if (model.Photos?.Count > 0)
            {
                // Entries in the list may be null, so the first non-null document is taken rather
                // than index 0.
                Document doc = model.Photos.FirstOrDefault(x => x is not null);
                if (doc is not null)
                {
                    DocumentManager docManager = new DocumentManager();
                    using (new ManagerAssistant(this, docManager, string.Empty, false, false, true, true))
                        Photo = await docManager.GetDocument(doc, DocumentSize.Middle);
                }
            }
        }

        /// <summary>
        /// Runs unawaited from the constructor, so Sections can be read before any colors arrive.
        /// The final change notification makes bindings read the array again.
        /// </summary>
        private async void LoadSectionColors()
        {
            List<int> ids = model.SectionIds;
            if (ids?.Count > 0)
            {
                // Sorts the model's own list in place, so the model's order changes too. For
                // example, ids {9, 2, 7} become {2, 7, 9}, and colors[0..2] are filled for
                // sections 2, 7 and 9 in that order.
                ids.Sort((x, y) => x.CompareTo(y));
                int sectionMaxCount = Math.Min(5, ids.Count);
                for (int i = 0; i < sectionMaxCount; i++)
                {
                    // The section list is requested again on every pass. If an id has no matching
                    // section, its color slot is left unchanged.
                    Section section = (await new SectionManager().GetSections()).FirstOrDefault(a => a.Id == ids[i]);
                    if (section is not null)
                        colors[i] = ColorExtension.GetColorFromPortableColor(section.Color);
                }
                // Raised only when there was at least one id. With no ids, Sections stays all
                // default colors and no notification is raised.
                OnPropertyChanged(nameof(Sections));
            }
        }
    }
}
