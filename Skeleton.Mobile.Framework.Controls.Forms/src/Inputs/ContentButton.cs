/*
 * Passes taps on the whole view to whatever command is bound. One tap recognizer is created with
 * the instance and added in the constructor, and the Command property's change callback hands each
 * new command to it.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Inputs
{
    /// <summary>
    /// View with any content that runs its Command when tapped.
    /// </summary>
    public class ContentButton : ContentView
    {
        /// <summary>
        /// A null command leaves the recognizer with no command, so taps do nothing.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ContentButton), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ContentButton)bindable).tapGestureRecognizer.Command = (ICommand)newValue);

        private readonly TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();

        public ContentButton()
        {
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
    }
}
