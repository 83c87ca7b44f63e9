using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System.Collections.ObjectModel;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// ViewModel a képnéző képernyon megjelenő listájához
    /// </summary>
    class ImagesViewModel : CancellationViewModel
    {
        /// <summary>
        /// Képek bytetömbjének listája
        /// </summary>
        private ObservableCollection<byte[]> images;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="photos">Képek bytetömbjének listája</param>
        public ImagesViewModel(ObservableCollection<byte[]> photos)
        {
            // The same collection instance is kept, so adding or removing photos in it updates the
            // viewer.
            Images = photos;
        }

        /// <summary>
        /// Képek bytetömbjének listája
        /// </summary>
        public ObservableCollection<byte[]> Images
        {
            get
            {
                return images;
            }
            set
            {
                images = value;
                base.OnPropertyChanged("Images");
            }
        }
    }
}
