/*
 * A single navigation menu entry. It holds display text, icon and font, a delegate that yields the
 * target page, an ordering value and payload data. Its selection state drives background and text
 * colors, which are read from application resources. A background color set explicitly overrides
 * the selection-based one, but the text color always follows Selected.
 */
using System;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    public class MenuItemViewModel : ViewModel
    {
        private bool selected;
        private Color backgroundColor;

        public string Title { get; set; }
        public string Icon { get; set; }
        public string FontFamily { get; set; }
        /// <summary>
        /// A delegate rather than a page, so a page is produced only when the delegate is invoked.
        /// </summary>
        public Func<Page> Page { get; set; }
        public bool UpperSeparator { get; set; }
        public object Data { get; set; }
        public int Order { get; set; }
        public bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                // The equality guard skips redundant notifications. When the value does change,
                // both color properties are raised because they derive from Selected.
                if (selected != value)
                {
                    selected = value;
                    OnPropertyChanged(nameof(Selected));
                    OnPropertyChanged(nameof(BackgroundColor));
                    OnPropertyChanged(nameof(TextColor));
                }
            }
        }

        public MenuItemType ItemType { get; set; }

        public int ItemId { get; set; }
        public Color BackgroundColor
        {
            get
            {
                // An unset Color means "no override". Assigning Color.Default therefore brings
                // back the selection-based resource colors.
                if (!backgroundColor.IsDefault)
                    return backgroundColor;
                else
                    return Selected ? (Color)Application.Current.Resources["PrimaryBackgroundColor"]
                        : (Color)Application.Current.Resources["SecondaryBackgroundColor"];
            }
            set
            {
                backgroundColor = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        public Color TextColor
        {
            get
            {
                if (!Selected)
                    return (Color)Application.Current.Resources["SecondaryBackgroundTextColor"];
                else
                    return (Color)Application.Current.Resources["PrimaryBackgroundTextColor"];
            }
        }
    }
}
