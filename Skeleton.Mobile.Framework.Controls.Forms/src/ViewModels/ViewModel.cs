using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Skeleton.Mobile.Framework.Controls.Forms.ViewModels
{
    /// <summary>
    /// Base of all view models: raises PropertyChanged for the bindings.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Without an argument the name of the calling property is used.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
