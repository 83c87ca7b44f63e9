/*
 * Numbers the app's modules from zero in declaration order, so Overview is 0 and USpace is 22, and
 * the later names reuse those numbers.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// Modules of the app; the names after USpace are other names of the modules above them.
    /// </summary>
    public enum MenuItemType
    {
        Overview,
        Program,
        FilmList,
        PublicEvent,
        MySchedule,
        MyEvent,
        CustomPage,
        News,
        Map,
        Search,
        Venue,
        Login,
        LoginChange,
        LoginOverview,
        Profile,
        Accreditation,
        Invitation,
        TravelTransfer,
        HotelRoom,
        Users,
        Settings,
        PushNotification,
        USpace,
        /// <summary>
        /// Each alias has its target's number, so Enum.Parse accepts either name for one module,
        /// while ToString of that value may give either name.
        /// </summary>
        FestivalProgram = Program,
        MyProgram = MySchedule,
        PublicEvents = PublicEvent,
        PublicEventList = PublicEvent,
        OpenEvents = PublicEvent,
        Venues = Venue,
        Accreditations = Accreditation,
        HotelStay = HotelRoom,
        EventiveLogin = LoginChange,
        FenrilorLoginOptions = LoginOverview
    }
}
