/*
 * Carries the text typed into an entry dialog and whether the dialog was confirmed.
 */
namespace Skeleton.Mobile.Framework.Device.Tools
{
    public class EntryDialogResult
    {
        public string InputText { get; set; }
        public bool Confirmed { get; set; }
    }
}
