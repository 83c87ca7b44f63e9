/*
 * Wraps a News model as a list item, passing its fields through read-only and formatting the
 * publish date with ToTodayString, given a time format and a date-time format. Photo is the only
 * mutable state. Its setter raises change notification, so an image bound to it updates when bytes
 * are assigned after construction.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Tools.DateAndTime;
using System;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    class NewsItemViewModel : ViewModel
    {
        #region Props
        private byte[] photo;

        public int Id => model.Id;

        public string Title => model.Title;

        public DateTime? Date => model.DatePublished;

        /// <summary>
        /// Null when DatePublished is null, because of the null-conditional call.
        /// </summary>
        public string DateFormatted => Date?.ToTodayString("Common_TimeFormat".LocalizeResx(), "Common_DateTimeFormat".LocalizeResx());

        public string Perex => model.Perex;

        public int? DocumentId => model.DocumentId;

        public string DocumentHash => model.DocumentHash;

        public int CustomPageId => model.CustomPageId;

        public byte[] Photo
        {
            get { return photo; }
            set
            {
                photo = value;
                OnPropertyChanged(nameof(Photo));
            }
        }

        #endregion

        #region Fields
        private News model;
        #endregion

        public NewsItemViewModel(News model)
        {
            this.model = model;
        }

        public override bool Equals(object obj)
        {
            // Equality compares the displayed fields rather than identity; GetHashCode is not
            // overridden to match.
            if (obj is not null and NewsItemViewModel other)
            {
                // DocumentId, CustomPageId and Photo are not compared, so items that differ only
                // in those count as equal.
                if (other.Id == Id && other.Title == Title && other.Date == Date && other.Perex == Perex && other.DocumentHash == DocumentHash)
                    return true;
            }
            return false;
        }
    }
}
