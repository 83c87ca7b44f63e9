using System.Threading.Tasks;
using System.Linq;
using Skeleton.Mobile.Fenrilor.Tools;
using Xamarin.Forms;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Controls.Forms.Tools;
using System.Windows.Input;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using System.Threading;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    /// <summary>
    /// Represents WhoIsHereItemViewModel class
    /// </summary>
    internal class WhoIsHereItemViewModel : BackgroundViewModel, IPhotoItemViewModel
    {
        private byte[] photo;
        private PersonHere model;

        public WhoIsHereItemViewModel(PersonHere model)
        {
            this.model = model;
            // Messaging is wrapped in a SafetyCommand here; the icon's visibility depends on
            // HasEmail.
            this.MessageCommand = new SafetyCommand(this.MessageClicked);
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public int Id => this.model.Id;

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name => this.model.Name;

        /// <summary>
        /// Gets the gender.
        /// </summary>
        /// <value>
        /// The gender.
        /// </value>
        public string Gender => this.model.Gender.HasValue ?
            ((bool)this.model.Gender ? StringExtensions.LocalizeResx("Man") : StringExtensions.LocalizeResx("Woman")) :
            null;

        /// <summary>
        /// Gets the country.
        /// </summary>
        /// <value>
        /// The country.
        /// </value>
        public string Country =>
            this.model.Countries == null || !this.model.Countries.Any() ? null : string.Join(", ", this.model.Countries);

        /// <summary>
        /// Gets the profession.
        /// </summary>
        /// <value>
        /// The profession.
        /// </value>
        public string Profession =>
            this.model.Professions == null || !this.model.Professions.Any() ? null : string.Join(", ", this.model.Professions);

        /// <summary>
        /// Gets the sector.
        /// </summary>
        /// <value>
        /// The sector.
        /// </value>
        public string Sector =>
            this.model.Sectors == null || !this.model.Sectors.Any() ? null : string.Join(", ", this.model.Sectors);

        /// <summary>
        /// Gets the type of the badge.
        /// </summary>
        /// <value>
        /// The type of the badge.
        /// </value>
        public string BadgeType =>
            this.model.Badges == null || !this.model.Badges.Any() ? null : string.Join(", ", this.model.Badges);

        /// <summary>
        /// Gets the company.
        /// </summary>
        /// <value>
        /// The company.
        /// </value>
        public string Company =>
            this.model.Companies == null || !this.model.Companies.Any() ? null : string.Join(", ", this.model.Companies);
        /// <summary>
        /// Gets the stay from.
        /// </summary>
        /// <value>
        /// The stay from.
        /// </value>
        public string StayFrom => this.model.StayStart == null ?
            null : this.model.StayStart.Value.ToString(StringExtensions.LocalizeResx("Common_DateFormat"));

        /// <summary>
        /// Gets the stay to.
        /// </summary>
        /// <value>
        /// The stay to.
        /// </value>
        public string StayTo => this.model.StayEnd == null ?
            null : this.model.StayEnd.Value.ToString(StringExtensions.LocalizeResx("Common_DateFormat"));

        /// <summary>
        /// Gets the photo.
        /// </summary>
        /// <value>
        /// The photo.
        /// </value>
        public byte[] Photo
        {
            get => photo;
            set
            {
                photo = value;
                OnPropertyChanged(nameof(Photo));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is message icon visible.
        /// </summary>
        /// <value><c>true</c> if this instance is message icon visible; otherwise, <c>false</c>.</value>
        public bool IsMessageIconVisible => this.model.HasEmail;

        /// <summary>
        /// Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        public string Icon => Xamarin.Forms.Application.Current.Resources["MessageIcon"].ToString();

        /// <summary>
        /// Gets the message command.
        /// </summary>
        /// <value>
        /// The message command.
        /// </value>
        public ICommand MessageCommand { get; private set; }

        /// <summary>
        /// Loads the photo.
        /// </summary>
        public async Task LoadPhoto()
        {
            // A photo is loaded only when the person is flagged as having an image and has a
            // non-empty URL; otherwise Photo stays null.
            if (this.model.HasImage && !string.IsNullOrEmpty(this.model.Image))
            {
                var document = new Document { Url = this.model.Image, Hash = string.Empty };
                if (document != null)
                {
                    var documentManager = new DocumentManager();
                    using (new ManagerAssistant(this, documentManager, string.Empty, false, false, true, true))
                    {
                        // The large size is requested with no way to cancel; setting Photo raises
                        // a change so the bound image updates.
                        this.Photo = await documentManager.GetDocument(document, DocumentSize.Large, CancellationToken.None);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Clicked event of the MessageEvent control.
        /// </summary>
        private async Task MessageClicked()
        {
            FenrilorPage.SafeGoToPage(new WhoIsHereMessagePage(this.model));
        }
    }
}
