/*
 * Loads the data for the film filter screen. Sections, genres, countries and venues are fetched
 * one after another from the section and film managers, and each call is awaited inside its own
 * ManagerAssistant scope. Each section then gets its color from FilterColorFactory and is wrapped
 * in an item view model. The four lists are published through properties with private setters. The
 * loading indicator is turned on before the first fetch and turned off once those properties are
 * set.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    class FilmsFiltersRootViewModel : CancellationViewModel
    {
        protected override async Task<bool> LoadDataInternal()
        {
            // Starts empty, so Sections is never null even when no sections come back.
            List<FilmsFiltersSectionItemViewModel> sectionItemViewModels = new List<FilmsFiltersSectionItemViewModel>();
            FilmManager filmManager = new FilmManager();
            SectionManager sectionManager = new SectionManager();

            SetBackgroundWorking(true, "Filter_Loading".LocalizeResx());

            //Sekcja
            List<Section> sections;
            using (ManagerAssistant assistant = new ManagerAssistant(this, sectionManager, string.Empty))
            {
                sections = await sectionManager.GetSections();
            }

            //Gatunek
            List<Genre> genres;
            using (ManagerAssistant assistant = new ManagerAssistant(this, filmManager, string.Empty))
            {
                genres = await filmManager.GetFilmGenres();
            }            

            //Kraj
            List<Country> countries;
            using (ManagerAssistant assistant = new ManagerAssistant(this, filmManager, string.Empty))
            {
                countries = await filmManager.GetFilmCountries();
            }                        

            //Miejsce wyświetlania
            List<VenueFilterItem> venues;
            using (ManagerAssistant assistant = new ManagerAssistant(this, filmManager, string.Empty))
            {
                venues = await filmManager.GetFilmVenues();
            }

            //Dawanie odpowiednich kolorów w filtrach
            if (sections != null)
            {
                foreach (Section section in sections)
                {                    
                    // The color is stored on the model before the model is wrapped, so the item
                    // view model is built from a section that already carries it. Colors are
                    // looked up one section at a time.
                    section.Color = await FilterColorFactory.GetSectionPortableColor(section.Id);   
                    sectionItemViewModels.Add(new FilmsFiltersSectionItemViewModel(section));
                }
            }           
            Sections = sectionItemViewModels;
            Genres = genres;
            Countries = countries;
            Venues = venues;

            SetBackgroundWorking(false, "");

            // Sections is always a list, so a null section result only gives an empty list, and
            // just the other three results can make this false.
            return Countries != null && Sections != null && Genres != null && Venues != null;
        }

        public List<FilmsFiltersSectionItemViewModel> Sections { get; private set; }

        public List<Genre> Genres { get; private set; }

        public List<Country> Countries { get; private set; }

        public List<VenueFilterItem> Venues { get; private set; }
    }
}
