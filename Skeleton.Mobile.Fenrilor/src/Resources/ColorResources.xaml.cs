/*
 * Code-behind for a XAML resource dictionary whose constructor loads its entries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Resources {
    public partial class ColorResources : ResourceDictionary {
        public ColorResources() {
            InitializeComponent();
        }
    }
}
