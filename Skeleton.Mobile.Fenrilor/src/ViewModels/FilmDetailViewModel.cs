/*
 * Backs the detail page for a single film or a film package, selected by the id and event type
 * passed to the constructor. Loading first asks the server whether the item is a favorite, then
 * fetches the detail for that type. It fills the bindable text properties, builds screening item
 * view models, and starts downloading gallery photos; for a package it also loads posters for the
 * package's films afterwards. Setters raise change notices for the computed people, icon and line
 * properties that depend on them. CancelTokenCanBeCancelled is shared between the constructor,
 * LoadGalleryImages and OpenGalleryCommand_Execute, and its value is reported through
 * CanBeCancelled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Modules.Ticketing;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using static Skeleton.Mobile.Fenrilor.Views.RootPage;
using Skeleton.Mobile.Framework.Controls.Forms.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Error.Log;
using Xamarin.Forms;
using Screening = Skeleton.Mobile.Fenrilor.Backend.Models.Screening;
using ScreeningItemViewModel = Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel.ScreeningItemViewModel;
using FilmItemViewModel = Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel.FilmItemViewModel;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// ViewModel for Film Detail Page
    /// </summary>
    class FilmDetailViewModel : CancellationViewModel
    {
        /// <summary>
        /// Only stores the id and event type and wires the commands; nothing is fetched until the
        /// base class calls LoadDataInternal. Favorite and Share go through SafetyCommand, while
        /// expanding people and opening the gallery use plain Command.
        /// </summary>
        public FilmDetailViewModel(int id, EventType type)
        {
            this.id = id;
            this.type = type;
            // Read by CanBeCancelled. It starts true, is cleared only when the gallery page is
            // pushed, and is set back to true when LoadGalleryImages ends.
            CancelTokenCanBeCancelled = true;
            ExpandPeopleCommand = new Command(Expand);
            FavoriteClickedCommand = new SafetyCommand(Favorite);
            ShareClickedCommand = new SafetyCommand(Share);
            OpenGalleryCommand = new Command(OpenGalleryCommand_Execute);
            // Assigned through the setter rather than the field, so IconCode, LineBreak, MaxLines
            // and both people texts are notified in their collapsed, single-line form.
            PeopleExpanded = false;
        }

        #region Private members

        private int id;
        /// <summary>
        /// The loaded Film or FilmPackage, set only after a successful fetch. NumberOfPhotos,
        /// LoadGalleryImages, Share and the analytics calls read it, so it stays null until
        /// LoadDataInternal succeeds.
        /// </summary>
        private FenrilorItem model;
        private EventType type;
        private bool isFavorite;
        private List<ItemViewModel.ScreeningItemViewModel> items;
        private List<string> trailers;

        private bool isLoadingGalleryPhotos;
        /// <summary>
        /// Null until LoadGalleryImages runs for a model that lists photos. It then becomes a fresh
        /// collection holding only the non-null downloads, in model order.
        /// </summary>
        private ObservableCollection<byte[]> photos;

        // Poster - must be array of bytes (save as two way bind to ImageSource would crash the app)
        private byte[] photo;
        /// <summary>
        /// Stays null for a single film; it is filled only when a package's films were returned.
        /// </summary>
        private List<ItemViewModel.FilmItemViewModel> films;

        // Film
        private string subtitle;
        private string title;
        private string description;
        private List<string> countries;
        private List<string> genres;
        /// <summary>
        /// Comma-joined display names of Sections, computed in both SetFilmDisplayData and
        /// SetFilmPackageDisplayData.
        /// </summary>
        private string sectionsString;
        private List<Section> sections;

        private string directors;
        private string actors;
        private bool isPeopleTruncated;
        /// <summary>
        /// Drives IconCode, LineBreak, MaxLines and which layout People and PeopleFormatted build.
        /// </summary>
        private bool peopleExpanded;

        private string subtitles;
        private string languages;

        #endregion

        #region Properties

        /// <summary>
        /// Flag whether film is favorite
        /// </summary>
        public bool IsFavorite
        {
            get { return isFavorite; }
            set
            {
                isFavorite = value;
                OnPropertyChanged(nameof(IsFavorite));
            }
        }

        /// <summary>
        /// List of items in Film Detail
        /// </summary>
        public List<ScreeningItemViewModel> Items
        {
            get { return items; }
            set
            {
                items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// List of trailers
        /// </summary>
        public List<string> Trailers
        {
            get { return trailers; }
            set
            {
                trailers = value;
                OnPropertyChanged(nameof(Trailers));
            }
        }

        /// <summary>
        /// Flag if loading task can be cancelled on page Pop()
        /// </summary>
        public bool CancelTokenCanBeCancelled { get; set; }

        #region GalleryItems

        /// <summary>
        /// Flag whether are photos being loaded
        /// </summary>
        public bool IsLoadingGalleryPhotos
        {
            get { return isLoadingGalleryPhotos; }
            set
            {
                isLoadingGalleryPhotos = value;
                OnPropertyChanged(nameof(IsLoadingGalleryPhotos));
            }
        }

        /// <summary>
        /// Photos in collection
        /// </summary>
        public ObservableCollection<byte[]> Photos
        {
            get { return photos; }
            set
            {
                photos = value;
                OnPropertyChanged(nameof(Photos));
            }
        }

        /// <summary>
        /// Enables zooming photo by click on photo (if count > 0)
        /// </summary>
        public bool EnablePhotoZoom => photos?.Count > 0;

        /// <summary>
        /// Number of photos includes number of loaded photos (loaded/total photos)
        /// </summary>
        public string NumberOfPhotos
        {
            get
            {
                // Counts only downloaded photos. While fewer than the model lists are in, the text
                // is loaded/total, e.g. 3 of 8 gives "3/8". Once all are in it is just the total,
                // "8".
                var loadedPhotos = Photos?.Count(x => x != null) ?? 0;
                // If model or its Photos list is null, the lifted comparison is false, so the else
                // branch runs and interpolating a null count yields an empty string.
                if (loadedPhotos < model?.Photos?.Count)
                {
                    return $"{Photos?.Count(x => x != null)}/{model?.Photos?.Count}";
                }
                else
                {
                    return $"{model?.Photos?.Count}";
                }
            }
        }

        #endregion

        /// <summary>
        /// Image displayed in first param - is array of bytes (only one, not a collection)
        /// </summary>
        public byte[] Photo
        {
            get { return photo; }
            set
            {
                photo = value;
                OnPropertyChanged(nameof(Photo));
            }
        }

        /// <summary>
        /// Films included in film package
        /// </summary>
        public List<FilmItemViewModel> Films
        {
            get { return films; }
            set
            {
                films = value;
                OnPropertyChanged(nameof(Films));
            }
        }

        /// <summary>
        /// Subtitle
        /// </summary>
        public string Subtitle
        {
            get { return subtitle; }
            set
            {
                subtitle = value;
                OnPropertyChanged(nameof(Subtitle));
            }
        }

        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// Countries
        /// </summary>
        public List<string> Countries
        {
            get { return countries; }
            set
            {
                countries = value;
                OnPropertyChanged(nameof(Countries));
            }
        }

        /// <summary>
        /// Genres
        /// </summary>
        public List<string> Genres
        {
            get { return genres; }
            set
            {
                genres = value;
                OnPropertyChanged(nameof(Genres));
            }
        }

        public string SectionsString
        {
            get { return sectionsString; }
            set
            {
                sectionsString = value;
                OnPropertyChanged(nameof(SectionsString));
            }
        }

        public List<Section> Sections
        {
            get { return sections; }
            set
            {
                sections = value;
                OnPropertyChanged(nameof(Sections));
            }
        }

        /// <summary>
        /// Setting Directors or Actors also notifies People, PeopleFormatted and IsPeopleVisible,
        /// because those getters are computed from both strings.
        /// </summary>
        public string Directors
        {
            get { return directors; }
            set
            {
                directors = value;
                OnPropertyChanged(nameof(Directors));
                OnPropertyChanged(nameof(People));
                OnPropertyChanged(nameof(PeopleFormatted));
                OnPropertyChanged(nameof(IsPeopleVisible));
            }
        }

        public string Actors
        {
            get { return actors; }
            set
            {
                actors = value;
                OnPropertyChanged(nameof(Actors));
                OnPropertyChanged(nameof(People));
                OnPropertyChanged(nameof(PeopleFormatted));
                OnPropertyChanged(nameof(IsPeopleVisible));
            }
        }

        public bool IsPeopleTruncated
        {
            get { return isPeopleTruncated; }
            set
            {
                isPeopleTruncated = value;
                OnPropertyChanged(nameof(IsPeopleTruncated));
            }
        }

        /// <summary>
        /// True when at least one of the two strings is non-empty. It has no setter and is
        /// refreshed only through the Directors and Actors setters.
        /// </summary>
        public bool IsPeopleVisible
        {
            get
            {
                return !string.IsNullOrEmpty(Directors) || !string.IsNullOrEmpty(Actors);
            }
        }

        /// <summary>
        /// Gives the arrow-down resource while collapsed and arrow-up when expanded; refreshed from
        /// the PeopleExpanded setter.
        /// </summary>
        public string IconCode
        {
            get
            {
                return PeopleExpanded == false ? collapsedIcon : expandedIcon;
            }
        }		

		/// <summary>
		/// Both icon strings are read from application resources when the instance is created,
		/// before the constructor body runs. The ArrowUpIcon and ArrowDownIcon keys must therefore
		/// exist before any instance is built, or construction fails.
		/// </summary>
		private readonly string expandedIcon = Application.Current.Resources["ArrowUpIcon"].ToString();
        private readonly string collapsedIcon = Application.Current.Resources["ArrowDownIcon"].ToString();

        /// <summary>
        /// A single toggle here refreshes six bound properties, including the icon and both people
        /// texts, so views need no other trigger.
        /// </summary>
        public bool PeopleExpanded
        {
            get { return peopleExpanded; }
            set
            {
                peopleExpanded = value;
                OnPropertyChanged(nameof(PeopleExpanded));
                OnPropertyChanged(nameof(IconCode));
                OnPropertyChanged(nameof(LineBreak));
                OnPropertyChanged(nameof(People));
                OnPropertyChanged(nameof(PeopleFormatted));
                OnPropertyChanged(nameof(MaxLines));
            }
        }

        /// <summary>
        /// Collapsed uses the SafeTailTruncation resource cast to LineBreakMode, and expanded uses
        /// word wrap. People and PeopleFormatted compare against the same resource to pick their
        /// layout, so that resource must differ from WordWrap for the expanded layout to ever be
        /// chosen.
        /// </summary>
        public LineBreakMode LineBreak
        {
            get
            {
                return (PeopleExpanded == false ? (LineBreakMode)Application.Current.Resources["SafeTailTruncation"] : LineBreakMode.WordWrap);
            }
        }

        public int MaxLines
        {
            get
            {
                // One line while collapsed, so the truncated single-line layout fits; up to 50
                // lines when expanded.
                return PeopleExpanded == false ? 1 : 50;
            }
        }

        /// <summary>
        /// Builds a plain string from the localized labels. Collapsed keeps everything on one line
        /// with double-space gaps, e.g. "&lt;directors label&gt;:  A, B  &lt;actors label&gt;:  C".
        /// Expanded puts each label on its own line and separates the two groups with a blank line.
        /// A group with an empty value is left out, so with neither value the result is an empty
        /// string.
        /// </summary>
        public string People
        {
            get
            {
                string output = "";
                // The mode is detected through LineBreak rather than PeopleExpanded, so this
                // layout stays in step with the line break mode the label actually uses.
                if (LineBreak == (LineBreakMode)Application.Current.Resources["SafeTailTruncation"])
                {
                    if (string.IsNullOrEmpty(Directors) == false)
                    {
                        output += "FilmDetail_DirectorsTitle".LocalizeResx() + ":  ";
                        output += Directors;
                        if (string.IsNullOrEmpty(Actors) == false)
                        {
                            // The gap is added only when actors follow, so a directors-only text
                            // has no trailing spaces.
                            output += "  ";
                        }
                    }
                    if (string.IsNullOrEmpty(Actors) == false)
                    {
                        output += "FilmDetail_ActorsTitle".LocalizeResx() + ":  ";
                        output += Actors;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(Directors) == false)
                    {
                        output += "FilmDetail_DirectorsTitle".LocalizeResx() + ":" + Environment.NewLine;
                        output += Directors;
                        if (string.IsNullOrEmpty(Actors) == false)
                        {
                            // The blank line separating the groups appears only when both groups
                            // are present.
                            output += Environment.NewLine + Environment.NewLine;
                        }
                    }
                    if (string.IsNullOrEmpty(Actors) == false)
                    {
                        output += "FilmDetail_ActorsTitle".LocalizeResx() + ":" + Environment.NewLine;
                        output += Actors;
                    }
                }
                return output;
            }
        }

        /// <summary>
        /// Same layout and rules as People, but built as spans so the two labels can use the
        /// TitleFontSize resource while the names keep the span's default size. A new
        /// FormattedString is built on every read.
        /// </summary>
        public FormattedString PeopleFormatted
        {
            get
            {
                FormattedString output = new FormattedString();
                if (LineBreak == (LineBreakMode)Application.Current.Resources["SafeTailTruncation"])
                {
                    if (string.IsNullOrEmpty(Directors) == false)
                    {
                        // The TitleFontSize resource must be stored as a double; unboxing another
                        // numeric type, such as an int, throws InvalidCastException.
                        output.Spans.Add(new Span { FontSize = (double)Application.Current.Resources["TitleFontSize"], Text = "FilmDetail_DirectorsTitle".LocalizeResx() + ":  " });
                        output.Spans.Add(new Span { Text = Directors });
                        if (string.IsNullOrEmpty(Actors) == false)
                        {
                            output.Spans.Add(new Span { Text = "  " });
                        }
                    }
                    if (string.IsNullOrEmpty(Actors) == false)
                    {
                        output.Spans.Add(new Span { FontSize = (double)Application.Current.Resources["TitleFontSize"], Text = "FilmDetail_ActorsTitle".LocalizeResx() + ":  " });
                        output.Spans.Add(new Span { Text = Actors });
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(Directors) == false)
                    {
                        output.Spans.Add(new Span { FontSize = (double)Application.Current.Resources["TitleFontSize"], Text = "FilmDetail_DirectorsTitle".LocalizeResx() + ":" + Environment.NewLine });
                        output.Spans.Add(new Span { Text = Directors });
                        if (string.IsNullOrEmpty(Actors) == false)
                        {
                            output.Spans.Add(new Span { Text = Environment.NewLine + Environment.NewLine });
                        }
                    }
                    if (string.IsNullOrEmpty(Actors) == false)
                    {
                        output.Spans.Add(new Span { FontSize = (double)Application.Current.Resources["TitleFontSize"], Text = "FilmDetail_ActorsTitle".LocalizeResx() + ":" + Environment.NewLine });
                        output.Spans.Add(new Span { Text = Actors });
                    }
                }
                return output;
            }
        }

        /// <summary>
        /// Unlike most setters here, Subtitles and Languages raise a notice only when the value
        /// actually changes.
        /// </summary>
        public string Subtitles
        {
            get { return subtitles; }
            set
            {
                if (subtitles != value)
                {
                    subtitles = value;
                    OnPropertyChanged("Subtitles");
                }
            }
        }

        public string Languages
        {
            get { return languages; }
            set
            {
                if (languages != value)
                {
                    languages = value;
                    OnPropertyChanged("Languages");
                }
            }
        }

        #endregion

        #region Data loading

        /// <summary>
        /// Favorite status is awaited first, then a debug record is written, then the detail is
        /// loaded for the event type. The loader's result is returned: false means the detail was
        /// missing and the page was already popped. Any other event type returns true without
        /// loading anything.
        /// </summary>
        protected async override Task<bool> LoadDataInternal()
        {
            await CheckIfFavorite();

            ErrorLog.Instance.StartAddRecord(Framework.Error.Log.ErrorTypes.Debug, $"Going to open FilmDetailPage. Type = {type}, Id = {id}.");

            if (type == EventType.Film)
            {                
                return await LoadDataFilm();
            }
            else if (type == EventType.FilmPackage)
            {                
                return await LoadDataFilmPackage();
            }

            return true;
        }

        protected override bool CanBeCancelled()
        {
            // Reports the flag to the base class. OpenGalleryCommand_Execute clears it before
            // pushing the images page, and LoadGalleryImages sets it back when it ends.
            return CancelTokenCanBeCancelled;
        }        

        /// <summary>
        /// Initialize Task. Get images from server, convert to byte array
        /// Note: Use same way as Poster, because save as Base64 (from http) does not work with Image.Source
        /// </summary>
        /// <returns></returns>
        private async Task LoadGalleryImages(CancellationToken cancellationToken)
        {
            // Photos are downloaded only when the model lists some; otherwise only the two flags
            // at the end are reset. Downloads run one at a time, in model order, with the token
            // passed in by the caller.
            if (model?.Photos?.Count > 0)
            {
                IsLoadingGalleryPhotos = true;
                OnPropertyChanged(nameof(NumberOfPhotos));
                // Starts from an empty collection, so a repeated load does not append to photos
                // from an earlier run.
                Photos = new ObservableCollection<byte[]>();
                var documentManager = new DocumentManager();
                using (new ManagerAssistant(this, documentManager))
                {
                    foreach (var photoItem in model.Photos)
                    {
                        // Requests the high-resolution version. A null result is not added to
                        // Photos, but the loop goes on with the next item.
                        var image = await documentManager.GetDocument(photoItem, DocumentSize.HighResolution, cancellationToken);
                        if (image != null)
                        {
                            Photos.Add(image);
                        }

                        // If Photo has not been downloaded yet, show it
                        if (Photo == null)
                        {
                            // A null image leaves Photo null, so the first non-null download
                            // becomes the displayed image unless one was already set.
                            Photo = image;
                        }

                        // Makes sure binding works first time (unfortunately)
                        OnPropertyChanged(nameof(EnablePhotoZoom));
                        // Raised after every item so the counter advances live, e.g. with five
                        // listed photos it shows 1/5, 2/5, and so on, then 5 once all have
                        // arrived.
                        OnPropertyChanged(nameof(NumberOfPhotos));
                    }
                }
            }
            // Reached whether or not the model listed photos, so cancellation is re-enabled and
            // the loading indicator is cleared in both cases.
            CancelTokenCanBeCancelled = true;
            IsLoadingGalleryPhotos = false;
        }

        /// <summary>
        /// Load detail of Film
        /// </summary>
        /// <returns></returns>
        private async Task<bool> LoadDataFilm()
        {
            // The film is fetched inside a ManagerAssistant scope tied to this view model.
            // Everything below uses the response only after that scope has closed.
            var filmManager = new FilmManager();
            Film response;
            using (new ManagerAssistant(this, filmManager))
            {
                response = await filmManager.GetFilmDetail(id);
            }
            if (response != null)
            {
                model = response;
                // A film shows both its own screenings and the package screenings it appears in,
                // merged and sorted by start time in LoadItems. Concat needs both lists to be
                // non-null.
                Items = await LoadItems(response.Screenings.Concat(response.FilmPackageScreenings).ToList());
                Trailers = response.Trailers;

                // Display data is set before photo loading starts, so Title is already filled when
                // the images page may be opened.
                SetFilmDisplayData(response);
                // Not awaited, so this method returns true as soon as downloading has started;
                // photos keep arriving afterwards through change notices.
                LoadGalleryImages(CancelToken);
            }
            else
            {
                // Go back to parent page
                await RootNavigationPage.PopAsync();

                // Information that film detail fail
                MessagingCenter.Send(this, "FilmDetailFailed");
                // False tells LoadDataInternal that nothing was bound and the page has already
                // been popped; listeners of FilmDetailFailed receive this view model as the
                // sender.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Split and assign data to view properties
        /// </summary>
        /// <param name="data"></param>
        private void SetFilmDisplayData(Film data)
        {
            // The subtitle line collects year, duration, languages and subtitles and joins them
            // with " | ".
            Title = data.MainTitle;
            string divider = " | ";

            List<string> info = new List<string>();
            info.Add(data.ReleaseDate?.Year.ToString());
            // Duration is shown in minutes, e.g. 5400 seconds gives "90" followed by the localized
            // minutes word. A null or zero duration adds a null part, which is dropped below.
            info.Add(data.DurationSeconds == null || data.DurationSeconds == 0 ? null : (data.DurationSeconds / 60) + " " + "Minutes".LocalizeResx());
            info.Add(data.Languages != null ? string.Join(", ", data.Languages) : null);
            info.Add(data.Subtitles != null ? string.Join(", ", data.Subtitles) : null);
            // Null or empty parts are skipped, e.g. a film with a year and 5400 seconds but no
            // languages or subtitles gives "<year> | 90 <minutes word>".
            Subtitle = string.Join(divider, info.Where(x => !string.IsNullOrEmpty(x)));

            // Falls back to the short description when the full one is null or empty.
            Description = !string.IsNullOrEmpty(data.Description) ? data.Description : data.DescriptionShort;

            Countries = data.Countries;
            Genres = data.Genres;

            Sections = data.Sections;
            // Sections without a display name are left out of the joined text but stay in
            // Sections.
            SectionsString = data.Sections != null ? string.Join(", ", data.Sections.Where(x => !string.IsNullOrEmpty(x.DisplayName)).Select(x => x.DisplayName)) : null;

            Directors = data.Directors != null ? string.Join(", ", data.Directors) : null;
            Actors = data.Actors != null ? string.Join(", ", data.Actors) : null;
            // Languages and subtitles also appear inside Subtitle; these properties carry the same
            // comma-joined text for their own bindings.
            Subtitles = data.Subtitles != null ? string.Join(", ", data.Subtitles) : null;
            Languages = data.Languages != null ? string.Join(", ", data.Languages) : null;
        }

        /// <summary>
        /// Check if Film is favorite on Server to update IsFavorite property
        /// </summary>
        private async Task CheckIfFavorite()
        {
            // Asks the server about this id and type pair. LoadDataInternal awaits it before
            // fetching the detail, so IsFavorite is set before the content arrives.
            var manager = new FavoriteItemManager();
            using (new ManagerAssistant(this, manager))
            {
                IsFavorite = await manager.CheckFavoriteItem(id, type);
            }
        }

        /// <summary>
        /// Load detail of Film Package
        /// </summary>
        /// <returns></returns>
        private async Task<bool> LoadDataFilmPackage()
        {
            // The package's films are requested only when the detail came back, in the same
            // ManagerAssistant scope, so films stays null when the detail is missing.
            List<Film> films = null;
            var filmPackageManager = new FilmPackageManager();
            FilmPackage response;
            using (new ManagerAssistant(this, filmPackageManager))
            {
                response = await filmPackageManager.GetFilmPackageDetail(id);

                if (response != null)
                {
                    films = await filmPackageManager.GetFilmPackageFilms(response);
                }
            }

            if (response != null)
            {
                model = response;
                // A package shows only its own screenings; a single film also includes the package
                // screenings it belongs to.
                Items = await LoadItems(response.Screenings);

                SetFilmPackageDisplayData(response);
                if (films != null)
                {
                    // Uses the List<Film> overload of LoadItems, which is synchronous and produces
                    // FilmItemViewModel entries.
                    Films = LoadItems(films);
                }
                //Start Loading Photos after films are finished loading 
                LoadGalleryImages(CancelToken).ContinueWith((t) =>
                {
                    // Runs once gallery loading has ended. Film posters are loaded only when that
                    // task ended without an exception, so gallery images come before film posters.
                    if(t.IsCompleted && t.Exception == null)
                    {
                        StartLoadingFilmsPhotos();
                    }
                    
                }); 
            }
            else
            {
                // Go back to parent page
                await RootNavigationPage.PopAsync();

                // Information that film detail fail
                MessagingCenter.Send(this, "FilmDetailFailed");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fill Items viewmodel
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private async Task<List<ItemViewModel.ScreeningItemViewModel>> LoadItems(List<Screening> items)
        {
            // Ticketing for each screening comes from TicketingFactory and is awaited one
            // screening at a time. NavigateClick and Ticketing_Click are subscribed, so button
            // taps on the items reach the handlers in this class.
            List<ItemViewModel.ScreeningItemViewModel> output = new List<ItemViewModel.ScreeningItemViewModel>();
            foreach (var item in items)
            {
                var itemViewModel = new ItemViewModel.ScreeningItemViewModel(item, id, await TicketingFactory.GetTicketing(item, null));
                itemViewModel.NavigateClick += NavigateClick;
                itemViewModel.BuyClick += Ticketing_Click;
                output.Add(itemViewModel);
            }
            // Sorted by Screening.Start ascending whatever the input order. OrderBy is stable, so
            // screenings with the same start keep their input order.
            return output.OrderBy(x => x.Screening.Start).ToList();
        }

        /// <summary>
        /// Loads each film's photo one after another on a thread-pool task. That task is not
        /// awaited, so the caller returns at once; with no films nothing starts.
        /// </summary>
        private void StartLoadingFilmsPhotos()
        {
            if (Films?.Count > 0)
            {
                Task.Run(async () =>
                {
                    //Running as a background task
                    foreach (var film in Films)
                    {
                        await film.LoadPhoto();
                    }
                });
            }
            
        }

        /// <summary>
        /// Synchronous overload for package films; each film is wrapped as a FilmItemViewModel with
        /// EventType.Film.
        /// </summary>
        private List<FilmItemViewModel> LoadItems(List<Backend.Models.Film> films)
        {
            List<FilmItemViewModel> output = new List<FilmItemViewModel>();
            foreach (var film in films)
            {
                output.Add(new FilmItemViewModel(film, EventType.Film));
            }
            return output.ToList();
        }

        /// <summary>
        /// Split and assign data to view properties
        /// </summary>
        /// <param name="data"></param>
        private void SetFilmPackageDisplayData(Backend.Models.FilmPackage data)
        {
            Title = data.MainTitle;
            // For a package the subtitle is only the duration in minutes, e.g. 7200 seconds gives
            // "120" plus the minutes word; it is null when no duration is set.
            Subtitle = data.DurationSeconds == null || data.DurationSeconds == 0 ? null : (data.DurationSeconds / 60) + " " + "Minutes".LocalizeResx();

            Description = !string.IsNullOrEmpty(data.Description) ? data.Description : data.DescriptionShort;

            // Countries and Genres are set to null, so bindings show nothing for them on a
            // package.
            Countries = null;
            Genres = null;
            Sections = data.Sections;
            SectionsString = data.Sections != null ? string.Join(", ", data.Sections.Where(x => !string.IsNullOrEmpty(x.DisplayName)).Select(x => x.DisplayName)) : null;
        }

        #endregion

        #region General methods

        /// <summary>
        /// Save or remove film as a favorite
        /// </summary>
        public async Task Favorite()
        {
            var manager = new FavoriteItemManager();
            // The branch follows the current IsFavorite. The flag is updated after the server call
            // returns, and the confirmation toast appears only when the response is true.
            if (IsFavorite)
            {
                var response = await manager.RemoveFavoriteItem(id, type);
                IsFavorite = false;

                if (response == true)
                {
                    ToastNotification.Notify("FilmDetail_RemoveFavoriteSucceededMessage".LocalizeResx());
                }
            }
            else
            {
                var response = await manager.AddFavoriteItem(id, type);
                IsFavorite = true;

                if (response == true)
                {
                    ToastNotification.Notify("FilmDetail_AddFavoriteSucceededMessage".LocalizeResx());
                    // model is read here, so the event is logged only once loading has set it.
                    if (model != null)
                    {
                        // DependencyService.Get returns null when no implementation is registered
                        // on the platform, and the null-conditional then skips logging.
                        DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("Film_AddedToFavorites",
                            FirebaseAnalyticsParameterName.ItemId, model.SystemId.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Share link on film
        /// </summary>
        public async Task Share()
        {
            var configuration = await DataManager.GetConfiguration();
            // Builds "<festival name>: <title>" from the app configuration and the loaded model
            // and hands it to the device share dialog, so model must already be set.
            var message = $"{configuration.FestivalName}: {model.MainTitle}";
            Framework.Device.Device.Instance.Dialogs.ShareText(message);
        }

        /// <summary>
        /// Expand people if there are more than one line people
        /// </summary>
        public void Expand()
        {
            // Toggling through the setter refreshes the icon, line mode, line count and both
            // people texts in one step.
            this.PeopleExpanded = !this.PeopleExpanded;
        }

        #endregion

        #region Click events

        /// <summary>
        /// Open navigator with direction to venue
        /// </summary>
        private async void NavigateClick(object sender, ScreeningItemViewModel item)
        {
            // Only venues with a location can be navigated to; otherwise the tap does nothing.
            if (item.Screening.VenueModel?.Location != null)
            {
                var destination = ", ";
                var optionalStrings = new List<string>() { item.Screening.VenueModel.DisplayName };
                optionalStrings.Add(item.Screening.VenueModel.Address?.Street);
                optionalStrings.Add(item.Screening.VenueModel.Address?.City);
                // The separator variable is replaced by the joined label: name, street and city
                // with empty parts skipped, e.g. a venue with a name and city but no street gives
                // "Name, City".
                destination = string.Join(destination, optionalStrings.Where(x => !string.IsNullOrEmpty(x)));
                
                // Navigation starts only when the user picks the primary (Yes) button of the
                // confirmation dialog.
                if (await Framework.Device.Device.Instance.Dialogs.ShowDialog("Venue_NavigateTitle".LocalizeResx(), "Venue_NavigateToVenue".LocalizeResx(), "Yes".LocalizeResx(), "No".LocalizeResx()) == Framework.Device.Tools.DialogResult.Primary)
                {
                    // GPS navigation
                    await GpsNavigationHelper.NavigateToVenue(item.Screening.VenueModel.Location, destination);
                }
            }
        }

        /// <summary>
        /// Routes a buy tap. Screenings already bought go to cancellation and the others to
        /// purchase, and with no ticketing nothing happens. Both targets are async void, so this
        /// returns before they finish.
        /// </summary>
        private void Ticketing_Click(object sender, ScreeningItemViewModel e)
        {
            if (e.Ticketing != null)
            {
                if (e.IsBought)
                {
                    CancelBuy_Click(sender, e);
                }
                else
                {
                    Buy_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// After a successful purchase the screening is saved to the user's program inside a
        /// ManagerAssistant scope, and the item icon is refreshed. A null ticketing only writes an
        /// error record.
        /// </summary>
        private async void Buy_Click(object sender, ScreeningItemViewModel e)
        {
            var buyTicket = false;
            if (e.Ticketing != null)
            {
                buyTicket = await e.Ticketing.BuyTicket();
            }
            else
            {
                await ErrorLog.Instance.AddRecord(ErrorTypes.Error, "Can't buy ticket, because ticketing is null");
            }
            if (buyTicket)
            {
                var screeningManager = new ScreeningManager();
                using (new ManagerAssistant(this, screeningManager))
                {
                    await screeningManager.SaveMyProgramScreening(e.Screening, true);
                    e.RefreshIcon();
                }
            }
        }

        /// <summary>
        /// After a successful cancellation the item clears its bought state locally and refreshes
        /// its icon. Unlike Buy_Click, no screening manager call is made.
        /// </summary>
        private async void CancelBuy_Click(object sender, ScreeningItemViewModel e)
        {
            var cancelTicket = false;
            if (e.Ticketing != null)
            {
                cancelTicket = await e.Ticketing.CancelTicket();
            }
            else
            {
                await ErrorLog.Instance.AddRecord(ErrorTypes.Error, $"Can't cancel ticket, because ticketing is null");
            }
            if (cancelTicket)
            {
                e.RemoveIsBought();
                e.RefreshIcon();
            }
        }

        /// <summary>
        /// Shows list of posters in new window
        /// </summary>
        private async void OpenGalleryCommand_Execute(object obj)
        {
            // Only when there are photos to show
            if (EnablePhotoZoom)
            {
                // EnablePhotoZoom is true only after LoadGalleryImages added photos, which needs a
                // loaded model, so model is set when the system id is read here.
                DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("FilmDetail_GalleryOpened",
                    FirebaseAnalyticsParameterName.ItemId, model.SystemId.ToString());
                // Cleared before the images page is pushed, so CanBeCancelled reports false while
                // that page is on top. LoadGalleryImages sets it back to true when it ends.
                CancelTokenCanBeCancelled = false;
                // Hands the images page the Photos collection object itself, together with the
                // current Title.
                await RootNavigationPage.PushAsync(new Views.ImagesPage(Photos, Title));
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// All four commands are assigned once in the constructor; private setters keep bindings on
        /// the same instances.
        /// </summary>
        public ICommand ExpandPeopleCommand { get; private set; }

        public ICommand FavoriteClickedCommand { get; private set; }

        public ICommand ShareClickedCommand { get; private set; }

        /// <summary>
        /// Typed as Command rather than ICommand, unlike the other three.
        /// </summary>
        public Command OpenGalleryCommand { get; private set; }

        #endregion
    }
}
