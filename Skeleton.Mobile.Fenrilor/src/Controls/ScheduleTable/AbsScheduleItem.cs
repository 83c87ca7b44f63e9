using System;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Controls.ScheduleTable
{
	/// <summary>
	/// Třída reprezentující jednu položku v harmongramu
	/// </summary>
    public abstract class AbsScheduleItem
    {
        /// <summary>
        /// O kolik udělat posun hodin u událostí, které začínají těsně před půlnocí ale ve skutečnosti běží až do noci. Např. u filmů. Jedná se o čistě kosmetickou záležitost, aby uživatel na první pohled viděl, že událost ten den začala.
        /// </summary>
        public static readonly int HourMidnightShift = 5;

        /// <summary>
        /// Each icon is looked up in the running application's resource dictionary when the item is
        /// constructed, so an item cannot be created before Application.Current is set and the key
        /// is present; a missing key or a non-string value throws.
        /// </summary>
        protected readonly string filmIcon = (string)Application.Current.Resources["FilmIcon"];
        protected readonly string myEventIcon = (string)Application.Current.Resources["MyEventIcon"];
        protected readonly string publicEventIcon = (string)Application.Current.Resources["PublicEventIcon"];
        protected readonly string hotelIcon = (string)Application.Current.Resources["HotelStayIcon"];
        protected readonly string transferIcon = (string)Application.Current.Resources["TransferIcon"];
        protected readonly string travelIcon = (string)Application.Current.Resources["TravelIcon"];
        /// <summary>
        /// Subclasses pick one of these strings to return from Icon; the base class itself never
        /// assigns Icon.
        /// </summary>
        protected readonly string meetingIcon = (string)Application.Current.Resources["MeetingIcon"];

        /// <summary>
        /// Zjistit, zda je položka ve sloupci
        /// </summary>
        /// <param name="axisItem"></param>
        /// <returns></returns>
        public abstract bool BelongsToY(IAxisItem axisItem);

        /// <summary>
        /// Viditelný název záznamu
        /// </summary>
        public abstract string DisplayName { get; }

        /// <summary>
        /// Detailní popis záznamu
        /// </summary>
        public abstract string Description { get; }
        /// <summary>
        /// Sloupec v harmonogramu, do kterého item patří z hlediska svého začátku
        /// </summary>
        public abstract IAxisItem StartXItem { get; set; }
        /// <summary>
        /// Sloupc v harmonogramu, do kterého item patří z hlediska svého konce
        /// </summary>
        public abstract IAxisItem EndXItem { get; set; }
        /// <summary>
        /// Čas začátku položky harmonogramu
        /// </summary>
        public abstract DateTime StartTime { get; }
        /// <summary>
        /// Čas konce položky harmonogramu
        /// </summary>
        public abstract DateTime EndTime { get; }
        /// <summary>
        /// Zda událost začala včera.
        /// </summary>
        public abstract bool IsYesterdayStart { get; }
        /// <summary>
        /// Zda událost skončí zítra.
        /// </summary>
        public abstract bool IsTomorrowEnd { get; }
        /// <summary>
        /// Vlastnost pro barevné označení itemu
        /// </summary>
        public abstract Color[] ColorTags { get; protected set; }
        /// <summary>
        /// URL ikony pro item
        /// </summary>
        public abstract string Icon { get; protected set; }
    }
}
