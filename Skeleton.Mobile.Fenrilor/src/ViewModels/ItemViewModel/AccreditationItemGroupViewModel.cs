/*
 * Presents one accreditation badge as a collapsible list section. The object is itself the
 * collection of its detail rows and starts empty. The constructor starts LoadData, which reads the
 * configuration and prepares a single QR row in a backup collection. Expand copies that row into
 * the visible list and Collapse clears it again. The Expanded setter reports changes to both
 * Expanded and IconCode, so the arrow icon follows the state. The remaining properties format the
 * badge's stage and validity dates as localized text.
 */
using System;
using Skeleton.Mobile.Fenrilor.Tools;
using Xamarin.Forms;
using System.ComponentModel;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Effects;
using Skeleton.Mobile.Framework.Tools.Collections;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    class AccreditationItemGroupViewModel : ObservableRangeCollection<AccreditationQRItemViewModel>, INotifyPropertyChanged
    {
        /// <summary>
        /// Both icon names are read from the application resources when the object is created, so
        /// those keys must exist before any group is built.
        /// </summary>
        private string expandedIcon = Application.Current.Resources["ArrowUpIcon"].ToString();
        private string collapsedIcon = Application.Current.Resources["ArrowDownIcon"].ToString();

        private Badge model;
        private bool expanded;
        private ObservableRangeCollection<AccreditationQRItemViewModel> backupCollection;

        public bool Expandable { get; set; } = true;

        public AccreditationItemGroupViewModel(Badge badge)
        {
            this.model = badge;

            LoadData();
        }

        /// <summary>
        /// Runs without being awaited from the constructor, so Expandable, ShowAccreditationBarCode
        /// and backupCollection are unset until the configuration arrives; Expand before then
        /// does nothing.
        /// </summary>
        public async void LoadData()
        {
            var config = await DataManager.GetConfiguration();
            ShowAccreditationBarCode = config.AccreditationBarCodeType != BadgeBarCodeType.None;
            // Example: with no Validities list, the lifted comparison null > 0 is false, so the
            // group is expandable only if bar codes are shown and the badge has a barcode.
            Expandable = model.Validities?.Count > 0 || (ShowAccreditationBarCode && !string.IsNullOrEmpty(model.Barcode));
            // The validity text is formatted once here, so the row does not follow later changes
            // to the badge.
            backupCollection = new ObservableRangeCollection<AccreditationQRItemViewModel> { new AccreditationQRItemViewModel(model.Barcode, ValidityFormatted, ShowAccreditationBarCode) };
        }

        public void Expand()
        {
            if (backupCollection == null)
                return;

            // Collapsing clears the list, so toggling never shows the row twice.
            if (!Expanded)
            {
                AddRange(backupCollection);
                Expanded = true;
            }
            else
            {
                Collapse();
            }
        }

        public void Collapse()
        {
            // Only the visible items are cleared; backupCollection keeps the row for the next
            // Expand.
            if (Expanded)
            {
                Clear();
                Expanded = false;
            }
        }

        public string Type => model.Type;
        public bool ShowAccreditationBarCode { get; set; }

        /// <summary>
        /// Plain-text forms of the rows the accreditation list shows.
        /// </summary>
        public Badge Badge => model;
        /// <summary>
        /// ToString joins the span texts, giving the bold label and the stage as one plain string.
        /// </summary>
        public string Stage => StageFormatted.ToString();
        public string Validity => ValidityFormatted?.ToString();
        public string Barcode => model.Barcode;

        public FormattedString StageFormatted => new FormattedString
        {
            Spans =
                {
                    new Span {Text = "AccreditationItem_Stage".LocalizeResx(), FontAttributes = FontAttributes.Bold },
                    new Span {Text = model.Stage }
                }
        };

        /// <summary>
        /// There are three shapes. A single one-day validity gives the validity label and one date.
        /// A single longer validity gives From and To on two lines. Any other count lists each
        /// range as From start, four spaces, To end, one range per line. An empty list reaches the
        /// loop and yields an empty string, not null.
        /// </summary>
        public FormattedString ValidityFormatted { 
            get 
            {
                if (model.Validities == null)
                    return null;

                if (model.Validities.Count == 1)
                {
                    // Only the date parts are compared, so a range from 09:00 to 18:00 on the same
                    // day counts as one day.
                    if (model.Validities[0].Start.Date == model.Validities[0].End.Date)
                    {
                        return new FormattedString
                        {
                            Spans =
                            {
                                new Span {Text = "AccreditationItem_Validity".LocalizeResx() },
                                new Span { Text = model.Validities[0].Start.ToString("Common_DateFormat".LocalizeResx()) }
                            }
                        };
                    }
                    return new FormattedString
                    {
                        Spans =
                        {
                            new Span {Text = "AccreditationItem_From".LocalizeResx() },
                            new Span { Text = model.Validities[0].Start.ToString("Common_DateFormat".LocalizeResx()) + Environment.NewLine },
                            new Span {Text = "AccreditationItem_To".LocalizeResx() },
                            new Span { Text = model.Validities[0].End.ToString("Common_DateFormat".LocalizeResx()) }
                        }
                    };
                }

                FormattedString validityString = new FormattedString();

                for (int i = 0; i < model.Validities.Count; i++)
                {
                    if (i == 0)
                        validityString.Spans.Add(new Span { Text = "AccreditationItem_From".LocalizeResx() });
                    else
                        validityString.Spans.Add(new Span { Text = Environment.NewLine + "AccreditationItem_From".LocalizeResx() });

                    validityString.Spans.Add(new Span { Text = model.Validities[i].Start.ToString("Common_DateFormat".LocalizeResx()) + "    " });
                    validityString.Spans.Add(new Span { Text = "AccreditationItem_To".LocalizeResx() });
                    validityString.Spans.Add(new Span { Text = model.Validities[i].End.ToString("Common_DateFormat".LocalizeResx()) });
                }

                return validityString;
            } 
        }

        public string IconCode
        {
            get
            {
                if (!Expanded)
                    return collapsedIcon;

                return  expandedIcon;
            }
        }

        public bool Expanded
        {
            get { return expanded; }
            // Both notifications fire on every set, even when the value is unchanged.
            set
            {
                expanded = value;
                OnPropertyChanged(nameof(Expanded));
                OnPropertyChanged(nameof(IconCode));
            }
        }

        /// <summary>
        /// Carries the Expanded and IconCode notifications raised by OnPropertyChanged below.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
