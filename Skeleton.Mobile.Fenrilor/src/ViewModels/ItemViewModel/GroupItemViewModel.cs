using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Tools.Collections;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    /// <summary>
    /// Collection of items grouped by date.
    /// </summary>
    /// <typeparam name="T">Type of list items.</typeparam>
    public class GroupItemViewModel<T> : ObservableRangeCollection<T>, INotifyPropertyChanged
    {
        /// <summary>
        /// Delegate for events after which group was expanded/collapsed.
        /// </summary>
        /// <param name="sender">Sender of an event.</param>
        /// <param name="e">Event args.</param>
        public delegate void GroupExpandChangedEventHandler(object sender, ExpandEventArgs e);

        /// <summary>
        /// Backing field to see whether list is expanded.
        /// </summary>
        private bool expanded;
        /// <summary>
        /// Backing field to see whether expand is animated.
        /// </summary>
        private bool expandAnimated;
        /// <summary>
        /// Backing field to see whether list is expanding.
        /// </summary>
        private bool isExpanding;

        /// <summary>
        /// Constructor for grouped collection.
        /// </summary>
        /// <param name="group">Collection of items (only one date) which should be grouped.</param>
        public GroupItemViewModel(IGrouping<DateTime, T> group)
        {
            Name = FormatName(group.Key);
            Expanded = false;
            ExpandAnimated = true;
            IsExpanding = false;
            // Items are added in the order the grouping yields them.
            AddRange(group);
            ExpandCommand = new Command(ExpandCommand_Execute);
        }

        /// <summary>
        /// Event for after the expansion/collapse of the group.
        /// </summary>
        public event GroupExpandChangedEventHandler GroupExpandChanged;

        /// <summary>
        /// Method for animated collapsing the group.
        /// </summary>
        public async void Collapse()
        {
            // Set before Expanded flips, so bindings on IsNotExpanding turn idle off before the
            // state changes.
            IsExpanding = true;

            Expanded = false;
            // Listeners are told at the start of the animation, before the delay, not when it
            // ends.
            GroupExpandChanged?.Invoke(this, new ExpandEventArgs(false, Name));

            // The wait matches ExpandAnimationLength (500 ms when animated, 1 ms otherwise), so
            // IsExpanding stays true for the whole animation.
            await Task.Delay((int)ExpandAnimationLength);

            IsExpanding = false;
        }

        /// <summary>
        /// Method for animated expanding of the group.
        /// </summary>
        /// <param name="invokeEvent">True if expand event should be invoked. Default true.</param>
        public async void Expand(bool invokeEvent = true)
        {
            IsExpanding = true;

            Expanded = true;
            // With invokeEvent false, Expanded and IsExpanding still change; only
            // GroupExpandChanged is not raised.
            if (invokeEvent)
            {
                GroupExpandChanged?.Invoke(this, new ExpandEventArgs(true, Name));
            }

            // Same wait as in Collapse; IsExpanding is cleared only after ExpandAnimationLength
            // has passed.
            await Task.Delay((int)ExpandAnimationLength);

            IsExpanding = false;
        }

        /// <summary>
        /// Method for date formatting.
        /// </summary>
        /// <param name="date">Date which should be formatted.</param>
        /// <returns>String with formatted date.</returns>
        private string FormatName(DateTime date)
        {
            // The culture comes from the application language, not the device culture.
            var culture = Skeleton.Mobile.Framework.Device.Device.Instance.LanguageManager.GetApplicationLanguage();
            // The format pattern is itself a localized resource, so the weekday name and its
            // position follow the language.
            return date.ToString("Common_DateFormatWithDayName".LocalizeResx(), culture);
        }
        

        #region PROPERTIES
        /// <summary>
        /// Name of the group - date.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Arrow direction icon code.
        /// </summary>
        public string IconCode
        {
            get
            {
                if (!Expanded)
                {
                    // The application resources must define ArrowDownIcon and ArrowUpIcon.
                    return Application.Current.Resources["ArrowDownIcon"].ToString();
                }
                else
                {
                    return Application.Current.Resources["ArrowUpIcon"].ToString();
                }
            }
        }

        /// <summary>
        /// Whether the collection is expanded.
        /// </summary>
        public bool Expanded
        {
            get => expanded;
            set
            {
                // No equality check, so every assignment raises PropertyChanged even when the
                // value is unchanged.
                expanded = value;
                OnPropertyChanged("Expanded");
                // IconCode is computed from Expanded, so its binding must be told separately.
                OnPropertyChanged("IconCode");
            }
        }

        /// <summary>
        /// Flag whether the collection has animated changes after the expansion.
        /// </summary>
        public bool ExpandAnimated
        {
            get => expandAnimated;
            set
            {
                expandAnimated = value;
                OnPropertyChanged("ExpandAnimated");
                // ExpandAnimationLength is derived from this flag and has no setter of its own to
                // raise the change.
                OnPropertyChanged("ExpandAnimationLength");
            }
        }

        /// <summary>
        /// Flag whether group is in the process of expanding.
        /// </summary>
        public bool IsExpanding
        {
            get => isExpanding;
            set
            {
                isExpanding = value;
                OnPropertyChanged("IsExpanding");
                // IsNotExpanding is derived from this flag and must be refreshed with it.
                OnPropertyChanged("IsNotExpanding");
            }
        }

        /// <summary>
        /// Flag whether the group is idle.
        /// </summary>
        public bool IsNotExpanding => !IsExpanding;

        /// <summary>
        /// Duration of expand animations.
        /// </summary>
        public uint ExpandAnimationLength => !ExpandAnimated ? 1u : 500u;

        /// <summary>
        /// Command for animated expand of the group.
        /// </summary>
        public ICommand ExpandCommand { get; private set; }
        #endregion

        #region METHODS
        /// <summary>
        /// Execution method of <see cref="ExpandCommand"/>.
        /// </summary>
        /// <param name="obj">Parameter (unused).</param>
        private void ExpandCommand_Execute(object obj)
        {
            // The command always turns animation back on, so a false ExpandAnimated only affects
            // Expand or Collapse called directly.
            ExpandAnimated = true;
            if (Expanded)
            {
                Collapse();
            }
            else
            {
                Expand();
            }
        }
        #endregion

        #region PROPERTY CHANGED EVENT
        /// <summary>
        /// Event for all the properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes the property changed event.
        /// </summary>
        /// <param name="propertyName">Name of the changed property.</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
