/*
 * Loads everything the combined travel and transfer page needs: the user's permissions, then the
 * travels and transfers. It turns these into row view models and wraps them in TravelListViewModel
 * and TransferListViewModel. Permissions and data are fetched in separate ManagerAssistant blocks,
 * permissions first. Each row gets an upcoming flag and a CouldOverlap result computed against
 * this view model before it is added.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    internal class TravelTransferListRootViewModel : CancellationViewModel
    {
        public TravelListViewModel TravelListViewModel { get; private set; }
        public TransferListViewModel TransferListViewModel { get; private set; }
        public bool TravelPermission { get; private set; }
        public bool TransferPermission { get; private set; }


        protected override async Task<bool> LoadDataInternal()
        {
            // Load counts as successful when either list came back non-null; both child view
            // models are still built from lists that start empty, so they never receive null.
            bool result = false;
            List<TravelItemViewModel> travelItemViewModels = new List<TravelItemViewModel>();
            List<TransferItemViewModel> transferItemViewModels = new List<TransferItemViewModel>();

            var pm = new PermissionsManager();
            using (new ManagerAssistant(this, pm))
            {
                this.TravelPermission = await pm.GetTravels();
                this.TransferPermission = await pm.GetTransfers();
            }

            var manager = new TravelAndTransferManager();

            using (new ManagerAssistant(this, manager))
            {
                var travels = await manager.GetTravels();
                travelItemViewModels = await LoadTravelItemViewModels(travels);

                var transfers = await manager.GetTransfers();
                transferItemViewModels = await LoadTransferItemViewModels(transfers);

                result = travels != null || transfers != null;
            }

            this.TravelListViewModel = new TravelListViewModel(travelItemViewModels);
            this.TransferListViewModel = new TransferListViewModel(transferItemViewModels);

            // Background work is switched off explicitly once both child view models are assigned.
            SetBackgroundWorking(false);
            return result;
        }


        /// <summary>
        /// Each travel yields two rows, outbound then inbound, and both share the travel's Id and
        /// its upcoming flag; a null list gives an empty result.
        /// </summary>
        private async Task<List<TravelItemViewModel>> LoadTravelItemViewModels(List<Backend.Models.Travel> transfers)
        {
            List<TravelItemViewModel> output = new List<TravelItemViewModel>();

            if (transfers != null)
            {
                foreach (var i in transfers)
                {
                    // As in the manager, the outbound departure decides whether the travel is
                    // upcoming.
                    bool isUpcoming = i.Outbound?.DepartureTime >= DateTime.Now;
                    var itemVMOutbound = new TravelItemViewModel(i.Outbound, i.Id, isUpcoming);
                    itemVMOutbound.CouldOverlap = await MyProgramExtensions.CouldOverlap(itemVMOutbound, this);
                    output.Add(itemVMOutbound);

                    var itemVMInbound = new TravelItemViewModel(i.Inbound, i.Id, isUpcoming);
                    itemVMInbound.CouldOverlap = await MyProgramExtensions.CouldOverlap(itemVMInbound, this);
                    output.Add(itemVMInbound);
                }
            }

            // Legs from all travels are merged and sorted by departure ascending; for example,
            // legs departing 3 May, 1 May and 2 May come out in the order 1 May, 2 May, 3 May.
            return output.OrderBy(x => x.DepartureTime).ToList();
        }

        private async Task<List<TransferItemViewModel>> LoadTransferItemViewModels(List<Backend.Models.Transfer> transfers)
        {
            List<TransferItemViewModel> output = new List<TransferItemViewModel>();

            if (transfers != null)
            {
                foreach (var i in transfers)
                {
                    // A transfer stays upcoming until it ends: one that started at 10:00 with a
                    // Duration of 30 is still upcoming at 10:20. Unlike travels, transfers keep
                    // the manager's order.
                    var itemVM = new TransferItemViewModel(i, i.DateTime.AddMinutes(i.Duration) >= DateTime.Now);
                    // The overlap checks run one after another, one awaited call per row.
                    itemVM.CouldOverlap = await MyProgramExtensions.CouldOverlap(itemVM, this);
                    output.Add(itemVM);
                }
            }

            return output;
        }
    }
}
