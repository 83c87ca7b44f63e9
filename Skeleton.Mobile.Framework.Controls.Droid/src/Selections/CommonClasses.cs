/*
 * Declares the handler signature for multiselect change notifications.
 */
namespace Skeleton.Mobile.Framework.Controls.Droid.Selections
{
    public delegate void MultiselectChangedHandler(object sender, MultiselectChangedEventArgs e);
}
