namespace Skeleton.Mobile.Fenrilor.JSAPI.Models
{
    /// <summary>
    /// Turns the page's loading indicator on or off, with the text shown while on.
    /// </summary>
    public class SetBackgroundWorkingData
    {
        public bool IsInBackgroundWorking { get; set; }

        public string LoadingText { get; set; }
    }
}
