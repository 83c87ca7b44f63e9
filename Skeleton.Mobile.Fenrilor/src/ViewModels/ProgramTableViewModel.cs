using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Controls.ScheduleTable;
using Skeleton.Mobile.Fenrilor.Models.ScheduleTable;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Error.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels {
    internal class ProgramTableViewModel : CancellationViewModel {

        public ProgramTableViewModel() {
            VenueDetailCommand = new Command<VenueAxisItem>(VenueDetailCommand_Execute);
            ItemDetailCommand = new Command<ProgramCellItem>(ItemDetailCommand_Execute);
            DayCommand = new Command<DateTime>(DayCommand_Execute);
        }

        protected override async Task<bool> LoadDataInternal() {
            if (await base.LoadDataInternal()) {
                return await ReloadData();
            }
            return false;
        }

        /// <summary>
        /// Metoda pro načtení všech potřebných dat.
        /// </summary>
        /// <param name="savedDay">Den, který má být uložen a nastaven jako vybraný po načtení dat.</param>
        private async Task<bool> ReloadData(DateTime? savedDay = null) {
            SetBackgroundWorking(true);

            allItems = await LoadItems();
            // Success depends only on programme items; sections and categories are still loaded
            // and the table is rebuilt even when the list is empty.
            bool success = allItems.Count > 0;

            var sectionManager = new SectionManager();
            using (new ManagerAssistant(this, sectionManager)) {
                sections = await sectionManager.GetSections();
            }
            var categoryManager = new CategoryManager();
            using (new ManagerAssistant(this, categoryManager)) {
                categories = await categoryManager.GetCategories();
            }

            // Runs after sections and categories are loaded because each cell is built with them.
            ProcessItems(allItems, savedDay);

            SetBackgroundWorking(false);
            return success;
        }

        /// <summary>
        /// Metoda pro novou aktualizaci DataContentu. Zachova aktuální datum.
        /// </summary>
        /// <param name="savedDay"></param>
        public async Task RefreshFavorites(DateTime savedDay) {
            await ReloadData(savedDay);
        }

        /// <summary>
        /// Metoda pro načtení programových položek pro ProgramTable.
        /// </summary>
        public async Task<List<IFestivalProgramItem>> LoadItems() {
            List<IFestivalProgramItem> output = new List<IFestivalProgramItem>();

            var screeningManager = new ScreeningManager();
            var eventManager = new EventManager();

            // Favourites mode loads only favourite screenings and events; the flag is read at each
            // reload, so it must be set before RefreshFavorites.
            if (IsFavoriteActive) {
                using (new ManagerAssistant(this, screeningManager)) {
                    output.AddRange(await screeningManager.GetFavoriteScreenings());
                }
                using (new ManagerAssistant(this, eventManager)) {
                    output.AddRange(await eventManager.GetFavoritePublicEvents());
                }
            } else {
                using (new ManagerAssistant(this, screeningManager)) {
                    output.AddRange(await screeningManager.GetScreenings());
                }
                using (new ManagerAssistant(this, eventManager)) {
                    output.AddRange(await eventManager.GetPublicEvents());
                }
            }

            return output;
        }

        /// <summary>
        /// Metoda pro vytvoření ScheduleCells. Tato funkce zároveň dává do jednoho seznamu, mezi něj seskupuje filmy i další filmové akce.
        /// </summary>
        private void ProcessItems(List<IFestivalProgramItem> items, DateTime? date = null) {
            ErrorLog.Instance.StartAddRecord(Framework.Error.Log.ErrorTypes.Information, $"items:{(items != null ? items.Count.ToString() : "null")}, date:{(date != null ? date.ToString() : "null")}", "ProgramTableViewModel.ProcessItems - begin", false);

            this.YAxisItems = new List<VenueAxisItem>();
            this.XAxisItems = new List<TimeAxisItem>();
            this.Items = new List<ProgramCellItem>();
            this.Days = new List<DateTime>();

            // VenueModel je null ve výjimečných případech, kdy byla přiřazena venue, která mezitím byla smazána.
            // V takovém případě není možné zajistit správné zobrazení v programové tabulce, protože není znám účel promítání/akce,
            // není možno pro danou chvíli nic zobrazit.
            for (int i = 0; i < items?.Count; i++) {
                if (items[i].VenueModel == null) {
                    items.Remove(items[i]);
                    i--;
                }
            }

            // seznam všech dnů, které jsou na programu (nemusí jít o navazující dny)
            if (items != null) {
                foreach (var item in items) {
                    // An item starting before HourMidnightShift is counted as the previous day,
                    // matching how the displayed day is cut; the end time is checked too so an
                    // item running past the cut also lists the day it ends in.
                    if (!Days.Contains((item.Start.Hour < AbsScheduleItem.HourMidnightShift ? item.Start.AddDays(-1) : item.Start).Date)) {
                        Days.Add((item.Start.Hour < AbsScheduleItem.HourMidnightShift ? item.Start.AddDays(-1) : item.Start).Date);
                    }
                    if (!Days.Contains((item.Start.AddMinutes(item.DurationMinutes).Hour < AbsScheduleItem.HourMidnightShift ? item.Start.AddMinutes(item.DurationMinutes).AddDays(-1) : item.Start.AddMinutes(item.DurationMinutes)).Date)) {
                        Days.Add((item.Start.AddMinutes(item.DurationMinutes).Hour < AbsScheduleItem.HourMidnightShift ? item.Start.AddMinutes(item.DurationMinutes).AddDays(-1) : item.Start.AddMinutes(item.DurationMinutes)).Date);
                    }
                }
            }
            // Days are gathered in item order and may have gaps between them, so they are sorted
            // before a day is chosen.
            this.Days = Days.OrderBy(x => x).ToList();


            // určení konkrétního dne, který se má načíst
            SelectMostAppropriateDay(date);


            // kompletace aktuálních položek daného dne programové tabulky

            // Zobrazený den začíná v hodině HourMidnightShift a končí před stejnou hodinou následujícího dne.
            // Tím je zajištěno, že i položky okolo půlnoci nebo po ní jsou přiřazeny k předchozímu dni.
            DateTime dayStart = new DateTime(SelectedDay.Year, SelectedDay.Month, SelectedDay.Day, AbsScheduleItem.HourMidnightShift, 0, 0, 0);
            // The end is one millisecond short of HourMidnightShift on the next day, so an item
            // starting exactly at that hour belongs to the next day only.
            DateTime dayEnd = new DateTime(SelectedDay.Year, SelectedDay.Month, SelectedDay.Day, AbsScheduleItem.HourMidnightShift, 59, 59, 999).AddDays(1).AddHours(-1);

            // řádky budou venue a zobrazí se jen ty, které mají v daný den nějaký film
            if (items != null) {
                // Keeps items overlapping the selected day window, including ones that started the
                // day before or run past its end; those get clipped cells below.
                foreach (var item in items.Where(v => v.Start < dayEnd && v.Start.AddMinutes(v.DurationMinutes) >= dayStart).ToList()) {
                    if (!this.YAxisItems.Exists(x => x.Model == item.VenueModel)) {
                        YAxisItems.Add(new VenueAxisItem(item.VenueModel));
                    }

                    DateTime? cellStart = null;
                    DateTime? cellEnd = null;
                    bool truncatedFromStart = false, truncatedFromEnd = false;

                    // A clipped start or end is passed to the cell along with a flag, so the cell
                    // knows the item continues outside the shown day.
                    if (item.Start < dayStart) {
                        cellStart = dayStart;
                        truncatedFromStart = true;
                    }
                    if (item.Start.AddMinutes(item.DurationMinutes) > dayEnd) {
                        cellEnd = dayEnd;
                        truncatedFromEnd = true;
                    }

                    Items.Add(new ProgramCellItem(item, sections, categories, cellStart, cellEnd, truncatedFromStart, truncatedFromEnd));
                }
            }

            // nacházejí-li se na seznamu nějaké položky, vygenerují se hodinové osy
            if (Items?.Count > 0) {
                this.GenerateXItems(Items);
            }

            // seřazení položek dle jejich pořadí
            this.YAxisItems = this.YAxisItems.OrderBy(x => x.Model.Order).ToList();

            // The view is told to redraw only once all axes and cells have been replaced.
            this.OnNeedRefresh();

            ErrorLog.Instance.StartAddRecord(Framework.Error.Log.ErrorTypes.Information, $"YAxisItems:{YAxisItems.Count}, XAxisItems:{XAxisItems.Count}, Items:{Items.Count}, Days:{Days.Count},", "ProgramTableViewModel.ProcessItems - end", false);
        }

        /// <summary>
        /// Metoda pro přípravu xových prvků
        /// </summary>
        private void GenerateXItems(List<ProgramCellItem> items) {
            // The axis runs from the whole hour of the earliest cell start to the latest cell end
            // in whole-hour steps; items must be non-empty or Min throws.
            DateTime axisStart = items.Min(x => x.StartTime);
            axisStart = axisStart.AddTicks(-(axisStart.Ticks % TimeSpan.TicksPerHour));
            DateTime axisEnd = items.Max(y => y.EndTime);

            for (var systemTime = axisStart; systemTime <= axisEnd; systemTime = systemTime.AddHours(1)) {
                // Only the hour of each step is kept, placed on today's date, so the time axis
                // carries hours rather than the festival date; an axis crossing midnight repeats
                // hour values in ascending order (e.g. 22, 23, 0, 1).
                DateTime startTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, systemTime.Hour, 0, 0);
                DateTime endTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, systemTime.Hour, 59, 59, 999);
                XAxisItems.Add(new TimeAxisItem(startTime, endTime));
            }
        }

        /// <summary>
        /// Metoda pro výběr aktuálního dne, který se zobrazí v rozpisu.
        /// </summary>
        /// <param name="date"></param>
        private void SelectMostAppropriateDay(DateTime? date = null) {
            // With no days SelectedDay keeps its previous value, so the day window below is built
            // from that value or from the default date.
            if (Days?.Count > 0) {
                if (date == null) {
                    date = DateTime.Now;
                }

                // An exact match on the requested day wins; otherwise the choice falls back to the
                // first day, the last day, or the next upcoming day relative to now.
                int index = Days.IndexOf(date.Value.Date);
                if (index == -1) {
                    // If the whole programme is still ahead, the first day is shown; if it is all
                    // past, the last day is shown.
                    if (Days[0].Date >= DateTime.Now.Date) {
                        index = 0;
                    } else if (Days[Days.Count - 1].Date <= DateTime.Now.Date) {
                        index = Days.Count - 1;
                    } else {
                        index = GetIndexOfFirstOncomingDay(Days);
                    }
                }
                SelectedDay = Days[index];
            }
        }

        /// <summary>
        /// Načtení indexu dne, který následuje po aktuálním dni v programové tabulce.
        /// </summary>
        /// <param name="days"></param>
        private int GetIndexOfFirstOncomingDay(List<DateTime> days) {
            DateTime now = DateTime.Now;
            for (int i = 0; i < days.Count; i++) {
                if (i <= days.Count - 2) {
                    // Days are compared with the current time including its clock part, so today's
                    // date counts as earlier than now; returns the first day after now, e.g. days
                    // 10, 12, 14 with now on the 11th gives index 1.
                    if (days[i] < now && days[i + 1] > now) {
                        return i + 1;
                    }
                }
            }
            // Reached only when no pair straddles now, which falls back to the last day.
            return days.Count - 1;
        }


        /// <summary>
        /// Metoda pro akci Command pro přechod na detail festivalového programu.
        /// </summary>
        /// <param name="cellItem">vybraná buňka</param>
        private async void ItemDetailCommand_Execute(ProgramCellItem cellItem) {
            if (cellItem != null && cellItem.Model != null) {
                // Screenings open the film detail of their parent event; public events first need
                // an item view model built asynchronously.
                if (cellItem.Model is Screening) {
                    var screening = cellItem.Model as Screening;
                    FenrilorPage.SafeGoToPage(new FilmDetailPage(screening.Event.SystemId, screening.Event.MainTitle, screening.EventType));
                } else if (cellItem.Model is PublicEvent) {
                    var publicEvent = cellItem.Model as PublicEvent;
                    var publicEventItemViewModel = await PublicEventItemViewModel.CreatePublicEventItemViewModel(publicEvent, true, false, false);
                    FenrilorPage.SafeGoToPage(new PublicEventDetailPage(publicEvent, publicEventItemViewModel));
                }
            } else {
                ErrorLog.Instance.StartAddRecord(Framework.Error.Log.ErrorTypes.Error, "ScreeningDetailCommand_Execute - ScreeningCellItem is null", false);
            }
        }

        /// <summary>
        /// Metoda pro akci Command pro přechod na detail venue.
        /// </summary>
        /// <param name="axisItem">vybrané Venue</param>
        private void VenueDetailCommand_Execute(VenueAxisItem axisItem) {
            if (axisItem != null) {
                FenrilorPage.SafeGoToPage(new VenueDetailPage(axisItem.Model));
            } else {
                ErrorLog.Instance.StartAddRecord(Framework.Error.Log.ErrorTypes.Error, "VenueDetailCommand_Execute - VenueAxisItem is null", false);
            }
        }

        private void DayCommand_Execute(DateTime day) {
            // Changing day reuses the already loaded items without reloading them from the
            // managers.
            ProcessItems(this.allItems, day);
        }


        #region Events

        public event EventHandler NeedRefresh;
        private void OnNeedRefresh() {
            NeedRefresh?.Invoke(this, EventArgs.Empty);
        }

        #endregion


        #region Properties

        public bool IsFavoriteActive { get; set; }

        private List<IFestivalProgramItem> allItems;

        private List<Category> categories;
        private List<Section> sections;

        public DateTime SelectedDay { get; private set; }
        public List<DateTime> Days { get; private set; }

        /// <summary>
        /// The Cells in programtable
        /// </summary>
        public List<ProgramCellItem> Items { get; private set; }

        /// <summary>
        /// The Venues in programtable.
        /// </summary>
        public List<VenueAxisItem> YAxisItems { get; private set; }

        /// <summary>
        /// The Time in programtable.
        /// </summary>
        public List<TimeAxisItem> XAxisItems { get; private set; }


        #endregion


        #region Commands

        public Command VenueDetailCommand { get; private set; }
        public Command ItemDetailCommand { get; private set; }
        public Command DayCommand { get; private set; }

        #endregion
    }
}
