namespace Skeleton.Mobile.Fenrilor
{
    /// <summary>
    /// Resource keys of the texts shared by the item actions; each is passed to LocalizeResx.
    /// </summary>
    public static class Strings
    {
        public const string Action_Navigation = "Action_Navigation";
        public const string Action_AddToCalendar = "Action_AddToCalendar";
        public const string Action_RemoveFromCalendar = "Action_RemoveFromCalendar";
        public const string Action_Buy = "Action_Buy";
        public const string Action_CancelBuy = "Action_CancelBuy";
        public const string CannotRemoveFromSchedule = "CannotRemoveFromSchedule";
    }
}
