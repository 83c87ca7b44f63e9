/*
 * Builds a strip of tappable action icons from a list of ItemAction values, laid out vertically or
 * horizontally. Setting either bindable property calls CreateActions, which builds a new
 * StackLayout and assigns it to Content, so the old icons and their tap handlers are replaced.
 * Each action becomes either a running spinner while it works in the background or an icon label
 * whose tap runs its ClickedAction.
 */
using System.Collections.Generic;
using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Framework.Controls.Forms.Inputs;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Controls
{
    /// <summary>
    /// A row (or column) of action icons of a list item; a tap runs the action's ClickedAction. An
    /// action that is working shows a spinner instead of its icon.
    /// </summary>
    public class ActionsView : ContentView
    {
        #region ==================================== ATTRIBUTES ======================================

        /// <summary>
        /// Defaults to null, which gives an empty strip. The strip is rebuilt only when a list is
        /// set, so adding to or removing from the same list instance shows nothing until a new list
        /// is assigned.
        /// </summary>
        public static readonly BindableProperty ActionsProperty = BindableProperty.Create("Actions", typeof(List<ItemAction>), typeof(ActionsView), null, BindingMode.OneWay, propertyChanged: OnActionsChanged);

        /// <summary>
        /// Defaults to Vertical. It shares the Actions change callback, so changing the orientation
        /// also rebuilds every icon.
        /// </summary>
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create("Orientation", typeof(StackOrientation), typeof(ActionsView), StackOrientation.Vertical, BindingMode.OneWay, propertyChanged: OnActionsChanged);

        #endregion ATTRIBUTES

        #region ========================================== PROPERTIES ==========================================

        public List<ItemAction> Actions
        {
            get { return (List<ItemAction>)GetValue(ActionsProperty); }
            set { SetValue(ActionsProperty, value); }
        }

        public StackOrientation Orientation
        {
            get { return (StackOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        #endregion PROPERTIES

        #region ========================================== METHODS ==========================================

        /// <summary>
        /// The view models replace the whole list on every change, so the icons are built anew.
        /// </summary>
        private static void OnActionsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ActionsView)bindable).CreateActions();
        }

        /// <summary>
        /// Reads both current property values, so it can run after either one changes.
        /// </summary>
        private void CreateActions()
        {
            var layout = new StackLayout
            {
                Orientation = Orientation,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };

            // With no list, the empty layout still replaces Content, which clears any icons shown
            // before.
            if (Actions != null)
            {
                foreach (ItemAction action in Actions)
                {
                    // The flag is read only while building. This view does not observe it, so a
                    // spinner appears or goes away only when the list is set again.
                    if (action.IsInBackgroundWorking)
                    {
                        // The spinner takes the icon font size as its width and height, so the row
                        // keeps about the same size in either state. All three resource keys must
                        // be defined in the application resources.
                        layout.Children.Add(new ActivityIndicator
                        {
                            IsRunning = true,
                            Color = (Color)Application.Current.Resources["AccentColor"],
                            WidthRequest = (double)Application.Current.Resources["IconLabelFontSize"],
                            HeightRequest = (double)Application.Current.Resources["IconLabelFontSize"],
                            VerticalOptions = LayoutOptions.Center
                        });
                        // A working action gets no tap recognizer, so it cannot be started again
                        // while it is busy.
                        continue;
                    }

                    var icon = new IconLabel
                    {
                        Style = (Style)Application.Current.Resources["IconLabelStyle"],
                        Text = action.Icon,
                        FontFamily = action.FontFamily,
                        VerticalOptions = LayoutOptions.Center
                    };
                    // An action without its own colour keeps the style's colour.
                    if (!action.IconColor.IsDefault)
                    {
                        icon.TextColor = action.IconColor;
                    }

                    var tapGestureRecognizer = new TapGestureRecognizer();
                    // Each pass of the loop captures its own action, so every icon runs its own
                    // ClickedAction. A null ClickedAction makes the tap do nothing.
                    tapGestureRecognizer.Tapped += (sender, e) => action.ClickedAction?.Invoke();
                    icon.GestureRecognizers.Add(tapGestureRecognizer);

                    layout.Children.Add(icon);
                }
            }

            Content = layout;
        }

        #endregion METHODS
    }
}
