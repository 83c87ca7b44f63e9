/*
 * Adds a swipeable card view to the overview page's main stack layout, filled with the information
 * entries for the current event, and opens a page matching the entry's model type when a card is
 * tapped. SetupInformationGrid wraps each entry's NewsItemView in an ItemFrameView with a tap
 * recognizer. NewsItemTapped reads that view's binding context to choose the page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Skeleton.Mobile.Fenrilor.Manager;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Xamarin.Forms.Xaml;
using Skeleton.Mobile.Fenrilor.Views.CustomViews;
using Skeleton.Mobile.Fenrilor.Views.Information;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Functionality;
using Skeleton.Mobile.Tools;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewPage : FenrilorPage
    {
        private void SetupInformationGrid()
        {
            MainStackLayout.Children.Add(new PanCardView.CardsView()
            {
                CornerRadius = 30,
                ItemTemplate = new DataTemplate(() =>
                {
                    var itemView = new NewsItemView();
                    // The recognizer sits directly on the NewsItemView, which is the shape the
                    // casts in NewsItemTapped depend on.
                    var tgr = new TapGestureRecognizer();
                    tgr.Tapped += NewsItemTapped;
                    // Binding "." sets the command parameter to the card's own item.
                    tgr.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                    itemView.GestureRecognizers.Add(tgr);

                    var itemFrame = new ItemFrameView() { MainContent = itemView };

                    // Each templated card gets its own name scope, so names registered inside one
                    // card stay apart from those in other cards.
                    NameScope ns = new NameScope();
                    NameScope.SetNameScope(itemFrame, ns);

                    return itemFrame;
                }),
                ItemsSource = EventmanagerManager.GetEventInformationData(EventviewerModel.Event)
            });
        }

        private async void NewsItemTapped(object sender, EventArgs e)
        {
            // The cast chain throws InvalidCastException if the sender is not a tap recognizer
            // whose parent is a NewsItemView.
            var viewmodel = (InformationViewModel)((NewsItemView)((TapGestureRecognizer)sender).Parent).BindingContext;
            // Each check is a separate if, so a model matching several types pushes each matching
            // page in turn. A model matching none pushes nothing.
            if (viewmodel is EventmapModel)
                await AppShell.PushWithNotificationAsync(new EventMapPage());
            // Only the news and organisators pages receive the tapped model.
            if (viewmodel is EventNewsModel model)
                await AppShell.PushWithNotificationAsync(new EventNewsPage(model));
            if (viewmodel is EventLocationModel)
                await AppShell.PushWithNotificationAsync(new EventLocationInformationPage());
            if (viewmodel is EventscheduleModel)
                await AppShell.PushWithNotificationAsync(new EventschedulePage());
            if (viewmodel is UpdatesModel)
                await AppShell.PushWithNotificationAsync(new UpdatingInformationPage());
            if (viewmodel is EventspeakerModel)
                await AppShell.PushWithNotificationAsync(new EventSpeakerPage());
            if (viewmodel is EventparticipantsModel)
                await AppShell.PushWithNotificationAsync(new EventparticipantslistPage());
            if (viewmodel is EventorganisatorsModel model1)
                await AppShell.PushWithNotificationAsync(new OrganisatorsPage(model1));
            if (viewmodel is EventSaleModel)
                await AppShell.PushWithNotificationAsync(new EventsalesPage());
        }
    }
}
