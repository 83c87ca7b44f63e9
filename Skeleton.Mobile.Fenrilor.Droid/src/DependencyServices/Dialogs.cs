/*
 * Shows a scrollable Android alert dialog that lists actions, each as an icon glyph plus a title,
 * and returns the one the user taps. A TaskCompletionSource connects the dialog's callbacks to the
 * awaited result. Tapping a title completes it with that action, while the cancel button or any
 * dismissal completes it with null. Because every callback uses TrySetResult, only the first one
 * completes the task and the rest do nothing. If there is no current Activity, or it is finishing,
 * no dialog is shown and null is returned at once.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Framework.Controls.Droid.Fonts;
using Skeleton.Mobile.Framework.Device;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Views;
using Device = Skeleton.Mobile.Framework.Device.Device;
using ScrollView = Android.Widget.ScrollView;
using TextAlignment = Android.Views.TextAlignment;

namespace Skeleton.Mobile.Fenrilor.Droid.DependencyServices
{
    public class Dialogs : IDialogs
    {
        public async Task<ItemAction> ShowActionSheet(string cancel, ItemAction[] actions)
        {
            var currentActivity = Forms.Context as Activity;

            // A dialog needs a live Activity window; without one the method skips to the final
            // return of null.
            if (currentActivity != null && currentActivity.IsFinishing == false)
            {
                var taskCompletionSource = new TaskCompletionSource<ItemAction>();

                // DpToPx converts both paddings from dp because SetPadding takes pixel values.
                var contentPadding = Device.Instance.DisplayMeasures.DpToPx(20);
                var itemPadding = Device.Instance.DisplayMeasures.DpToPx(15);

                var content = new LinearLayout(Forms.Context)
                {
                    Orientation = Orientation.Vertical,
                };
                content.SetPadding(contentPadding, contentPadding, contentPadding, contentPadding);

                var scrollView = new ScrollView(Forms.Context);
                scrollView.AddView(content);

                var builder = new AlertDialog.Builder(Forms.Context);
                builder.SetView(scrollView);
                // Cancel completes with null. The dismiss handler below does the same for a back
                // press or an outside tap, so the awaiting caller is always released.
                builder.SetNegativeButton(cancel, (sender, args) =>
                {
                    taskCompletionSource.TrySetResult(null);
                });
                var alertDialog = builder.Create();
                alertDialog.DismissEvent += (sender, e) =>
                {
                    taskCompletionSource.TrySetResult(null);
                };
                // The dialog is shown before the rows are built. Rows added to content afterwards
                // still appear, because the dialog already holds content through scrollView.
                alertDialog.Show();

                // Each action becomes a horizontal row: a 40 dp icon column, then the title. Rows
                // follow the order of the array.
                foreach (var action in actions)
                {
                    // The glyph comes from a font file named by appending .ttf to the action's
                    // FontFamily.
                    var icon = new IconTextView(Forms.Context)
                    {
                        IconFont = action.FontFamily + ".ttf",
                        TextSize = 25,
                        Text = action.Icon,
                        Gravity = GravityFlags.CenterVertical,
                        LayoutParameters = new ViewGroup.LayoutParams(Device.Instance.DisplayMeasures.DpToPx(40), ViewGroup.LayoutParams.MatchParent),
                        TextAlignment = TextAlignment.Center
                    };
                    // Color.Default means no colour was set, so the icon keeps the theme colour;
                    // the same check governs the title's colour below.
                    if (action.IconColor != Color.Default)
                    {
                        icon.SetTextColor(action.IconColor.ToAndroid());
                    }

                    var layoutParams = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    // SetMargins takes raw pixels and this value is not passed through DpToPx, so
                    // the gap between icon and title is 20 px on every screen density.
                    layoutParams.SetMargins(20, 0, 0, 0);
                    var title = new TextView(Forms.Context)
                    {
                        TextSize = 16,
                        Text = action.Title,
                        LayoutParameters = layoutParams,
                        Gravity = GravityFlags.CenterVertical
                    };
                    if (action.IconColor != Color.Default)
                    {
                        title.SetTextColor(action.IconColor.ToAndroid());
                    }
                    title.SetSingleLine(true);

                    // Only the title responds to taps, not the icon or the row padding. The result
                    // is set before Cancel, so when Cancel raises DismissEvent the task is already
                    // complete and that handler's null is ignored.
                    title.Click += (sender, e) =>
                    {
                        taskCompletionSource.TrySetResult(action);
                        alertDialog.Cancel();
                    };

                    var actionLayoutParams = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    var item = new LinearLayout(Forms.Context)
                    {
                        Orientation = Orientation.Horizontal,
                        LayoutParameters = actionLayoutParams,
                    };
                    item.SetPadding(itemPadding, itemPadding, itemPadding, itemPadding);
                    item.AddView(icon);
                    item.AddView(title);

                    content.AddView(item);
                }

                // Suspends until a title tap, the cancel button or a dismissal completes the task.
                return await taskCompletionSource.Task;
            }
            return null;
        }
    }
}
