using System;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Fenrilor.Views.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutAppPage : FenrilorPage
    {
        AboutAppViewModel viewModel;

        bool animationDone; //Damit die Animation nur einmal ausgeführt wird.
        double headerHeight; //Die Höhe der Kopfzeile der Seite.

        /// <summary>
        /// Erstellt eine Seite, welche etwas über die App aussagt.
        /// </summary>
        public AboutAppPage()
        {
            // This value sets both the header's requested height and the end value of the body
            // margin animation, so the body slides down exactly to the header's bottom edge.
            headerHeight = 75;//Die Höhe der Kopfzeile der Seite.

            InitializeComponent();

            //Die Höhe wird gesetzt.
            HeaderGrid.HeightRequest = headerHeight;

            //Erstelle das ViewModel.
            viewModel = new AboutAppViewModel();
            BindingContext = viewModel; //Teilen des ViewModel mit der Seite.

            // SizeChanged can fire more than once as layout settles, so the handler relies on
            // animationDone to run the slide only once.
            HeaderGrid.SizeChanged += HeaderGrid_SizeChanged;
        }

        /// <summary>
        /// Passt die Animation nach der Darstellung an.
        /// </summary>
        async void HeaderGrid_SizeChanged(object sender, EventArgs e)
        {
            if (!animationDone)
            {
                // After this pause, BodyMarginTop animates from 0 to 75 over 1000 ms, updating
                // every 16 ms.
                await Task.Delay(100);//macht nichts - nur optischer Anreiz

                //Animiert ein Displacement des Inhaltes.
                new Animation(d => MainParallax.BodyMarginTop = d, 0, headerHeight, Easing.CubicInOut).Commit(this, "MarginAnimation", 16, 1000);
                animationDone = true;
            }
        }
    }
}
