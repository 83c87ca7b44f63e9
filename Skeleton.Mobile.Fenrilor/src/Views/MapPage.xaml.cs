/*
 * Shows venue and hotel-stay pins from a MapViewModel on a map that is built only after the view
 * model's data load has finished. OnPageLoaded starts the load and keeps its task, and OnViewLoad
 * awaits that task before creating the map, so OnPageLoaded has to run first. SetData creates pins
 * on the first fill; on later fills, triggered by the VenuesReloaded event, it only restyles
 * existing pins. Tapping a pin's info window opens the detail page for the item bound to that pin.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Map;
using Skeleton.Mobile.Framework.Controls.Forms.Map.Models;
using Skeleton.Mobile.Framework.Controls.Forms.Pages;
using Skeleton.Mobile.Framework.Device;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Map = Skeleton.Mobile.Framework.Controls.Forms.Map.SkeletonMap;
using Device = Skeleton.Mobile.Framework.Device.Device;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : FenrilorPage
    {
        private MapViewModel viewModel;
        /// <summary>
        /// Lets OnAppearing skip the refresh on the first appearance, because the initial load
        /// already comes from OnPageLoaded.
        /// </summary>
        private bool isFirstAppearing;
        /// <summary>
        /// Makes the automatic zoom-to-fit happen once, so later reloads keep the user's current
        /// view.
        /// </summary>
        private bool initialZoomDone;
        private Map map;

        /// <summary>
        /// Remains null until OnPageLoaded runs.
        /// </summary>
        private Task<bool> loadingTask;

        public MapPage()
        {
            InitializeComponent();

            viewModel = new MapViewModel();
            viewModel.VenuesReloaded += ViewModel_VenuesReloaded;

            BindingContext = viewModel;
            isFirstAppearing = true;
            initialZoomDone = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (isFirstAppearing)
            {
                isFirstAppearing = false;
            }
            else
            {
                // Refreshes the view model's data each time the page comes back into view.
                await viewModel.RefreshVenuesHasScreenings();
            }

            // Checks the permission without prompting. The null check covers appearing before
            // OnViewLoad has built the map.
            if (await Device.Instance.PermissionsManager.GetLocationInUsePermission() && map != null)
            {
                map.IsShowingUser = true;
            }
        }

        public override async Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            loadingTask = viewModel.LoadData();
        }

        protected override async void OnViewLoad(double width, double height, OrientationMode orientation)
        {
            base.OnViewLoad(width, height, orientation);

            await loadingTask;

            this.map = new Map
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                MapType = Xamarin.Forms.Maps.MapType.Street,
            };

            // Clearing first means a repeated OnViewLoad leaves only the new map. That map has no
            // pins, so SetData takes the creation branch, but it is not zoomed again once
            // initialZoomDone is set.
            MapStackLayout.Children.Clear();
            MapStackLayout.Children.Add(map);

            await SetData();

            if (await Device.Instance.PermissionsManager.RequestLocationInUsePermission(true))
            {
                map.IsShowingUser = true;
            }
        }

        protected override void OnDisappearing()
        {
            if (map != null)
            {
                if (map.VisibleRegion != null)
                {
                    map.MoveToRegion(map.VisibleRegion);
                }

                // Hides the user location while the page is off screen; OnAppearing turns it back
                // on if permission is still granted.
                map.IsShowingUser = false;
            }

            base.OnDisappearing();
        }

        private async void ViewModel_VenuesReloaded(object sender, EventArgs args)
        {
            await SetData();
        }

        private async Task SetData()
        {
            if (viewModel.MapPins != null && map != null)
            {
                // A null CustomPins gives a null comparison, which counts as false, so the empty
                // or missing case takes the creation branch.
                bool wasAlreadyLoaded = map.CustomPins?.Count > 0;
                if (wasAlreadyLoaded)
                {
                    foreach (IMapPinItem mapPin in viewModel.MapPins)
                    {
                        if (mapPin.Location != null)
                        {
                            // Pins are matched to items by their data model. SingleOrDefault
                            // throws if two pins share one. In this branch, items with no matching
                            // pin are not added, and pins for items that are gone are not removed.
                            CustomMapPin pin = map.CustomPins.SingleOrDefault(x => x.BindingContext == mapPin.DataModel);
                            if (pin != null)
                            {
                                pin.Color = mapPin.PinColor;
                                pin.ZIndex = mapPin.ZIndex;
                            }
                        }
                    }
                }
                else
                {
                    foreach (IMapPinItem mapPin in viewModel.MapPins)
                    {
                        if (mapPin.Location != null)
                        {
                            CustomMapPin pin = new CustomMapPin
                            {
                                Title = mapPin.DisplayName,
                                Position = mapPin.Location,
                                BindingContext = mapPin.DataModel,
                            };
                            pin.InfoWindowClicked += Pin_Clicked;
                            pin.Color = mapPin.PinColor;
                            pin.ZIndex = mapPin.ZIndex;

                            map.CustomPins.Add(pin);
                        }
                    }
                }

                // Zooms only after the first fill that actually had both pins and a map.
                if (!initialZoomDone)
                {
                    await Task.Delay(500);
                    await map?.ZoomOnAllPins();
                    initialZoomDone = true;
                }
            }
        }

        private void Pin_Clicked(object sender, EventArgs e)
        {
            // BindingContext holds the DataModel set when the pin was created. Pins bound to any
            // other type do nothing.
            if ((sender as CustomMapPin)?.BindingContext is Venue venue)
            {
                SafeGoToPage(new VenueDetailPage(venue));
            }
            else if ((sender as CustomMapPin)?.BindingContext is HotelStay hotelStay)
            {
                SafeGoToPage(new HotelStayDetailPage(hotelStay));
            }
        }

        private async void Map_ShowAll_Clicked(object sender, EventArgs e)
        {
            // Does nothing until OnViewLoad has created the map.
            if (map != null)
            {
                await map.ZoomOnAllPins();
            }
        }
    }
}
