using Skeleton.Mobile.Fenrilor.Backend;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// ViewModel a szállások tablon megjelenő listájához
    /// </summary>
    public class HotelStayListViewModel : CancellationViewModel
    {
        /// <summary>
        /// Listaelemek
        /// </summary>
        private List<HotelStayItemViewModel> items;

        /// <summary>
        /// This loads every hotel stay from the manager and reports success only when a list was
        /// produced.
        /// </summary>
        protected override async Task<bool> LoadDataInternal()
        {
            await base.LoadDataInternal();

            HotelStayManager manager = new HotelStayManager();
            // The assistant shows no error dialog and no busy indicator for this load.
            using (new ManagerAssistant(this, manager, String.Empty, showDialogAfterError: false, startPageBackgroundWorking: false))
            {
                // A null filter is passed, so the list holds all of the guest's stays.
                List<HotelStay> stays = await manager.GetHotelStays(null);
                Items = LoadItems(stays);
            }

            // Background work is switched off only after the using block ends and the assistant is
            // disposed.
            this.SetBackgroundWorking(false);

            // LoadItems always returns a list, so this is false only if Items was never set.
            return Items != null;
        }

        /// <summary>
        /// Lista elemek betöltése
        /// </summary>
        /// <param name="stays">Szállás lista</param>
        /// <returns>Lista elem viewmodel listája</returns>
        private List<HotelStayItemViewModel> LoadItems(List<HotelStay> stays)
        {
            List<HotelStayItemViewModel> items = new List<HotelStayItemViewModel>();
            
            // A null result from the manager gives an empty list, which still counts as a
            // successful load.
            if (stays != null)
            {
                foreach (HotelStay stay in stays)
                {
                    // As in the manager, a stay is upcoming until its check-in.
                    HotelStayItemViewModel itemModel = new HotelStayItemViewModel(stay, stay.CheckIn >= DateTime.Now);
                    items.Add(itemModel);
                }
            }

            return items;
        }

        /// <summary>
        /// Szálláshely jegyzetek frissítése
        /// </summary>
        public void RefreshNotes()
        {
            // Notes can be asked to refresh before the first load has finished, so there may be
            // nothing to refresh yet.
            if (Items == null)
            {
                return;
            }
            
            foreach (HotelStayItemViewModel hotelItemViewModel in Items)
            {
                hotelItemViewModel.StartLoadNote();
            }
        }

        /// <summary>
        /// Adatforrás a listához
        /// </summary>
        public List<HotelStayItemViewModel> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
                // Setting Items replaces the whole list and raises one change, with no per-item
                // notification.
                base.OnPropertyChanged("Items");
            }
        }
    }
}
