/*
 * Shows Android alert dialogs, text-entry dialogs, action sheets, toasts and a share chooser. Each
 * dialog method picks a host context: the stored context, or the tracked current activity when the
 * stored context is the ActivityTrackerApplication. It then builds the dialog, and the private
 * ShowDialog shows it and colours its buttons. The async variants connect button and cancel
 * callbacks to a TaskCompletionSource that the caller awaits. The static dialog field is shared by
 * all instances and drives the singleton option and IsDialogPresented. Button colour, the last
 * toast and the context are held per instance, and RefreshContext replaces the context.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Widget;
using Skeleton.Mobile.Framework.Device.Droid.ContextTools;
using Skeleton.Mobile.Framework.Device.Tools;
using Skeleton.Mobile.Framework.Error.Log;
using Color = System.Drawing.Color;
using Orientation = Android.Widget.Orientation;



namespace Skeleton.Mobile.Framework.Device.Droid.Tools
{
    public class Dialogs : IDialogs, IContextTool
    {
        /// <summary>
        /// Padding around the entry dialog's contents, in density-independent pixels, scaled by the
        /// screen density in DisplayMetrics.
        /// </summary>
        const int PADDING_DP = 24;
        /// <summary>
        /// Static, so the singleton check and IsDialogPresented see the last dialog from any
        /// Dialogs instance.
        /// </summary>
        static AlertDialog dialog;
        Context context;

	    /// <summary>
	    /// Set by SetDialogButtonsTextColor and used by every later dialog from this instance that
	    /// gets no per-call colour; unlike dialog it is per instance.
	    /// </summary>
	    private Color? globalButtonTextColor;

	    /// <summary>
	    /// Last toast shown by this instance, kept so that ShowToast can cancel it before showing
	    /// the next one.
	    /// </summary>
	    private Toast displayedToast;



		/// <summary>
		/// The stored context may be an Activity or the ActivityTrackerApplication; dialog methods
		/// resolve the real host from it on each call.
		/// </summary>
		public Dialogs(Context context)
		{
			this.context = context;
		}

	    /// <summary>
	    /// Returns null when the builder cannot be made for this context; callers then show
	    /// nothing.
	    /// </summary>
	    static AlertDialog.Builder CreateBuilder(Context context)
	    {
		    try
		    {
				return new AlertDialog.Builder(context);
		    }
		    catch (Exception e)
		    {
				ErrorLog.Instance.StartAddExceptionRecord(false, e);
		    }
		    return null;
		}

        void ShowDialog(AlertDialog dialog, Color? buttonTextColor)
        {
			try
			{
				// Buttons exist only after Show, so the colours must be applied afterwards;
				// GetButton may still return null for an unset button.
				dialog.Show();
				// A per-call colour wins over the global one set by SetDialogButtonsTextColor.
				if (buttonTextColor != null)
				{
					// System.Drawing.Color channels are passed to Android.Graphics.Color in R, G,
					// B, A order; for example, opaque red (255, 0, 0, 255) stays opaque red.
					dialog.GetButton((int)DialogButtonType.Positive)?.SetTextColor(new Android.Graphics.Color(buttonTextColor.Value.R, buttonTextColor.Value.G, buttonTextColor.Value.B, buttonTextColor.Value.A));
					dialog.GetButton((int)DialogButtonType.Negative)?.SetTextColor(new Android.Graphics.Color(buttonTextColor.Value.R, buttonTextColor.Value.G, buttonTextColor.Value.B, buttonTextColor.Value.A));
					dialog.GetButton((int)DialogButtonType.Neutral)?.SetTextColor(new Android.Graphics.Color(buttonTextColor.Value.R, buttonTextColor.Value.G, buttonTextColor.Value.B, buttonTextColor.Value.A));
				}
				else if(globalButtonTextColor != null)
				{
					dialog.GetButton((int)DialogButtonType.Positive)?.SetTextColor(new Android.Graphics.Color(globalButtonTextColor.Value.R, globalButtonTextColor.Value.G, globalButtonTextColor.Value.B, globalButtonTextColor.Value.A));
					dialog.GetButton((int)DialogButtonType.Negative)?.SetTextColor(new Android.Graphics.Color(globalButtonTextColor.Value.R, globalButtonTextColor.Value.G, globalButtonTextColor.Value.B, globalButtonTextColor.Value.A));
					dialog.GetButton((int)DialogButtonType.Neutral)?.SetTextColor(new Android.Graphics.Color(globalButtonTextColor.Value.R, globalButtonTextColor.Value.G, globalButtonTextColor.Value.B, globalButtonTextColor.Value.A));
				}
			}
			catch (Exception e)
			{
				// A failure in Show or in colouring is logged and swallowed, so the async callers
				// detect a failed show by checking IsShowing afterwards.
				ErrorLog.Instance.StartAddExceptionRecord(false, e);
			}
		}

        /// <summary>
        /// Only dialogs, toasts and shares started after this call use the new context.
        /// </summary>
        public void RefreshContext(Context context)
        {
            this.context = context;
        }
		/// <summary>
		/// Returns as soon as the dialog is shown; the outcome reaches the caller only through the
		/// two callbacks, either of which may be null.
		/// </summary>
		public void ShowDialog(string title, string message, string positiveButtonText, string negativeButtonText, EventHandler positiveButton, EventHandler negativeButton, Color? buttonTextColor = null, bool isSingleton = false)
		{

			// Hides only the last stored dialog; a singleton request does nothing to any other
			// dialog.
			if(isSingleton && dialog != null && dialog.IsShowing)
			{ 
				dialog.Hide();
			}


			// Adapts Android's click handler to a plain EventHandler: the sender is passed
			// through, and the which-button arguments are replaced by EventArgs.Empty.
			EventHandler<DialogClickEventArgs> positiveClickHandler = (sender, e) =>
			{
				positiveButton?.Invoke(sender, EventArgs.Empty);
			};

			EventHandler<DialogClickEventArgs> negativeClickHandler = (sender, e) =>
			{
				negativeButton?.Invoke(sender, EventArgs.Empty);
			};

            // Defaults to the stored context, which is used as is when it is already an Activity
            // or when no activity is tracked.
            Context dialogContext = context;

			// An Application context cannot host a dialog window, so the tracked foreground
			// activity is used when there is one.
			if (context is Skeleton.Mobile.Framework.Device.Droid.Applications.ActivityTrackerApplication app)
			{
				Activity currentActivity = app.CurrentActivity;
				if (currentActivity != null)
				{
					dialogContext = currentActivity;
				}
			}

			// A null builder means nothing is shown and the caller gets no error.
			AlertDialog.Builder builder = CreateBuilder(dialogContext);


            if (builder != null)
            {
                // Stored in the static field before it is shown, so IsDialogPresented and the next
                // singleton call see this dialog.
                dialog = builder
                                      .SetTitle(title)
                                      .SetMessage(message)
                                      .SetPositiveButton(positiveButtonText, positiveClickHandler)
                                      .SetNegativeButton(negativeButtonText, negativeClickHandler)
                                      .Create();
                ShowDialog(dialog, buttonTextColor);
            }

		}

		/// <summary>
		/// Awaitable form: resolves to Positive, Negative or Cancel from the user's action, or to
		/// NoResult when nothing could be shown.
		/// </summary>
		public async Task<DialogResult> ShowDialog(string title, string message, string positiveButtonText, string negativeButtonText, Color? buttonTextColor = null, bool isSingleton = false)
		{
			var result = DialogResult.NoResult;

			if (isSingleton && dialog != null && dialog.IsShowing)
			{
				// Unlike the void overload, this overload cancels rather than hides, which raises
				// that dialog's CancelEvent; if the dialog came from this overload, its own
				// awaiting caller then receives Cancel.
				dialog.Cancel();
			}

			var taskCompletionSource = new TaskCompletionSource<DialogResult>();

			EventHandler<DialogClickEventArgs> positiveButton = (sender, e) =>
			{
				// SetResult throws if the source is already completed, so each of these handlers
				// assumes it is the only one that fires.
				taskCompletionSource.SetResult(DialogResult.Positive);
			};

			EventHandler<DialogClickEventArgs> negativeButton = (sender, e) =>
			{
				taskCompletionSource.SetResult(DialogResult.Negative);
			};

			// Raised by the back key, by a touch outside the dialog or by a singleton Cancel from
			// a later call; button taps go to the handlers above instead.
			EventHandler cancel = (sender, e) =>
			{
				taskCompletionSource.SetResult(DialogResult.Cancel);
			};

            Context dialogContext = context;

			if (context is Skeleton.Mobile.Framework.Device.Droid.Applications.ActivityTrackerApplication app)
			{
				Activity currentActivity = app.CurrentActivity;
				if (currentActivity != null)
				{
					dialogContext = currentActivity;
				}
			}

			AlertDialog.Builder builder = CreateBuilder(dialogContext);

            if (builder != null)
            {
                dialog = builder
                                      .SetTitle(title)
                                      .SetMessage(message)
                                      .SetPositiveButton(positiveButtonText, positiveButton)
                                      .SetNegativeButton(negativeButtonText, negativeButton)
                                      .Create();
                dialog.CancelEvent += cancel;
                ShowDialog(dialog, buttonTextColor);
                // IsShowing is still false only when Show threw inside the private ShowDialog;
                // TrySetResult does nothing if a handler has already completed the source.
                if (!dialog.IsShowing)
                {
                    taskCompletionSource.TrySetResult(DialogResult.NoResult);
                }
                // Stays pending until a button or cancel completes the source; with no builder or a
                // failed show the method returns NoResult at once.
                result = await taskCompletionSource.Task;
            }

			// Still NoResult here when CreateBuilder returned null, because the await is skipped.
			return result;
		}

		public void ShowDialog(string title, string message, Color? buttonTextColor = null, bool isSingleton = false)
		{
			// An empty negative label leaves no negative button, so only OK appears.
			ShowDialog(title, message, "OK", string.Empty, (sender, e) => { }, null, buttonTextColor, isSingleton);
		}

		public void ShowSendErrorDialog(EventHandler sendButton, EventHandler dontSendButton, string errorDesription)
		{
			// Posted to the main looper so callers on any thread can raise it; the dialog is a
			// singleton.
			new Handler(Looper.MainLooper).Post(() =>
			{
				// The title, message prefix and button labels come from the stored context's
				// resources, and the error description follows on a new line after "Error: ".
				ShowDialog(context.Resources.GetString(Resource.String.SendErrorDialogTitle), context.Resources.GetString(Resource.String.SendErrorDialogMessage) + "\nError: " + errorDesription,
					context.Resources.GetString(Resource.String.SendErrorDialogSendButton), context.Resources.GetString(Resource.String.SendErrorDialogDontSendButton),
					sendButton, dontSendButton, null, true);
			});
		}

		/// <summary>
		/// Only an OK button is shown; okButton may be null, and the dialog then just closes.
		/// </summary>
		public void ShowErrorDialog(EventHandler okButton, string title, string message, Color? buttonTextColor = null, bool isSingleton = false)
		{
			ShowDialog(title, message, "OK", "", okButton, null, buttonTextColor, isSingleton);
		}

		public void ShowDialog(string title, string message, EventHandler okButtonClick, Color? buttonTextColor = null, bool isSingleton = false)
		{
			ShowDialog(title, message, "OK", "", okButtonClick, null, buttonTextColor, isSingleton);
		}


		/// <summary>
		/// Builds a vertical layout holding an optional message label and an EditText, shows it
		/// inside an alert dialog and resolves to the text and whether OK was pressed.
		/// </summary>
		public async Task<EntryDialogResult> DisplayDialogWithEntry(string title, string iOSPlaceholder, string message, string cancel, string ok, string defaultText = null, bool outsideCancel = true, KeyboardType keyboard = KeyboardType.Default, Color? buttonTextColor = null)
		{
			// Converts the 24 dp padding to pixels; at density 2.0 this is 48 px per side.
			int padding = (int)(context.Resources.DisplayMetrics.Density * PADDING_DP);
			// Numeric is the only keyboard value that changes the input type; Default and any
			// other value give plain text.
			InputTypes inputTypes = InputTypes.ClassText;

			if (keyboard == KeyboardType.Numeric)
			{
				inputTypes = InputTypes.ClassNumber;
			}

			EditText input = new EditText(context)
			{
				InputType = inputTypes,
				Text = defaultText
			};

			LinearLayout container = new LinearLayout(context)
			{
				Orientation = Orientation.Vertical,
			};

			container.SetPadding(padding, padding, padding, padding);

			// A null message omits the label, but an empty string still adds an empty one.
			if (message != null)
			{
				TextView messageLabel = new TextView(context)
				{
					Text = message,
				};

				container.AddView(messageLabel);
			}

			container.AddView(input);

			var taskCompletionSource = new TaskCompletionSource<EntryDialogResult>();

			EventHandler<DialogClickEventArgs> negativeButton = (sender, e) =>
			{
				// Cancel yields an empty text, never the typed value.
				taskCompletionSource.SetResult(new EntryDialogResult() { InputText = string.Empty, Confirmed = false });
			};

			EventHandler<DialogClickEventArgs> positiveButton = (sender, e) =>
			{
				// The text is read at the moment OK is tapped, so it holds whatever was typed, or
				// defaultText if nothing was changed.
				taskCompletionSource.SetResult(new EntryDialogResult() { InputText = input.Text, Confirmed = true });
			};

			// Stays null when no builder could be created.
			EntryDialogResult result = null;

			Context dialogContext = context;

			if (context is Skeleton.Mobile.Framework.Device.Droid.Applications.ActivityTrackerApplication app)
			{
				Activity currentActivity = app.CurrentActivity;
				if (currentActivity != null)
				{
					dialogContext = currentActivity;
				}
			}

			AlertDialog.Builder builder = CreateBuilder(dialogContext);

            if (builder != null)
            {
                builder.SetTitle(title);
                builder.SetView(container);
                builder.SetNegativeButton(cancel, negativeButton);
                builder.SetPositiveButton(ok, positiveButton);

                // This local hides the static field, so entry dialogs are not seen by
                // IsDialogPresented or by singleton checks.
                AlertDialog dialog = builder.Create();
                // With outsideCancel false, only the buttons or back can close it.
                dialog.SetCanceledOnTouchOutside(outsideCancel);
                dialog.CancelEvent += (sender, e) =>
                {
                    // TrySetResult is used because the source may already hold a button result.
                    taskCompletionSource.TrySetResult(new EntryDialogResult() { InputText = string.Empty, Confirmed = false });
                };

                ShowDialog(dialog, buttonTextColor);
                if (!dialog.IsShowing)
                {
                    taskCompletionSource.TrySetResult(null);
                }

                // Returns null when no builder could be created or the dialog could not be shown.
                result = await taskCompletionSource.Task;
            }


			return result;


		}


		/// <summary>
		/// Passes outsideCancel as false and leaves the keyboard at Default.
		/// </summary>
		public async Task<EntryDialogResult> DisplayOutsideClickNotCancelableDialogWithEntry(string title, string iOSPlaceholder, string message, string cancel, string ok, string defaultText = null, Color? buttonTextColor = null)
		{
			var result = await DisplayDialogWithEntry(title, iOSPlaceholder, message, cancel, ok, defaultText, false, buttonTextColor: buttonTextColor);
			return result;
		}

		/// <summary>
		/// cancelButtonText is accepted but only two buttons are shown.
		/// </summary>
		public async Task<DialogResult> ShowDialog(string title, string message, string positiveButtonText, string negativeButtonText, string cancelButtonText, Color? buttonTextColor = null, bool isSingleton = false)
		{
			// The task resolves exactly as in the two-button overload, including Cancel when the
			// dialog is dismissed with back.
			return await ShowDialog(title, message, positiveButtonText, negativeButtonText, buttonTextColor, isSingleton);
		}

        /// <summary>
        /// Affects only dialogs shown after this call, and only when those calls pass no colour of
        /// their own.
        /// </summary>
        public void SetDialogButtonsTextColor(Color color)
        {
			globalButtonTextColor = color;
        }

        public void ShowToast(string text, Length len = Length.Long)
        {
           // Cancels the previous toast so repeated calls replace it instead of queuing.
           displayedToast?.Cancel();
           ToastLength toastLength;
           switch (len)
            {
                case Length.Short:
                    toastLength = ToastLength.Short;
                    break;
                case Length.Long:
                    toastLength = ToastLength.Long;
                    break;
                default:
                    // Reached only for a Length value outside the two handled members, such as an
                    // integer cast to the enum.
                    throw new NotImplementedException(string.Format("Length type {0} is not implemented", len));
            }
           // Uses the stored context directly, with no lookup of the current activity.
           Toast toast = Toast.MakeText(context, text, toastLength);
           displayedToast = toast;
           toast.Show();
        }

        /// <summary>
        /// Shows the labels of actions as a tappable list and resolves to the chosen element, or to
        /// null on cancel, dismiss or a failed show.
        /// </summary>
        public async Task<T> ShowActionSheet<T>(string title, string cancel, T[] actions, Color? buttonTextColor) where T: class
        {
            // A finishing activity cannot show a dialog, so null is returned as for cancel.
            if(context is Activity activity && activity.IsFinishing)
            {
                return null;
            }

            // Completed by an item tap, the cancel button or the dismiss event, whichever comes
            // first.
            TaskCompletionSource<T> taskCompletionSource = new TaskCompletionSource<T>();

            Context dialogContext = context;

            if (context is Skeleton.Mobile.Framework.Device.Droid.Applications.ActivityTrackerApplication app)
            {
                Activity currentActivity = app.CurrentActivity;
                if (currentActivity != null)
                {
                    dialogContext = currentActivity;
                }
            }

            // Built directly rather than through CreateBuilder, so an exception here reaches the
            // caller instead of being logged.
            AlertDialog.Builder builder = new AlertDialog.Builder(dialogContext);
            builder.SetTitle(title);

			builder.SetNegativeButton(cancel, (sender, args) =>
			                                                                  {
			                                                                      taskCompletionSource.TrySetResult(null);
			                                                                  });


			// Labels and actions share their order, so the tapped index maps back to the original
			// element.
			builder.SetItems(GetActionsNames(actions),
			                 (sender, e) =>
			                                                     {
			                                                         // e.Which indexes actions directly because the
			                                                         // labels are built in the same order.
			                                                         taskCompletionSource.TrySetResult(actions[e.Which]);
			                                                     });


            AlertDialog alertDialog = builder.Create();
            // Dismiss also follows an item or cancel tap; TrySetResult keeps the first result.
            alertDialog.DismissEvent += (sender, e) =>
            {
                taskCompletionSource.TrySetResult(null);
            };

            // When Show fails, the method returns null at once and the task is left incomplete.
            try
            {
                alertDialog.Show();
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.StartAddExceptionRecord(false, ex);
                return null;
            }

            // Uses the same order of precedence as the private ShowDialog, per-call colour first
            // and then the global one, applied after Show because only then do the buttons exist.
            if (buttonTextColor != null)
            {
                alertDialog.GetButton((int)DialogButtonType.Positive)?.SetTextColor(new Android.Graphics.Color(buttonTextColor.Value.R, buttonTextColor.Value.G, buttonTextColor.Value.B, buttonTextColor.Value.A));
                alertDialog.GetButton((int)DialogButtonType.Negative)?.SetTextColor(new Android.Graphics.Color(buttonTextColor.Value.R, buttonTextColor.Value.G, buttonTextColor.Value.B, buttonTextColor.Value.A));
                alertDialog.GetButton((int)DialogButtonType.Neutral)?.SetTextColor(new Android.Graphics.Color(buttonTextColor.Value.R, buttonTextColor.Value.G, buttonTextColor.Value.B, buttonTextColor.Value.A));
            }
            else if (globalButtonTextColor != null)
            {
                alertDialog.GetButton((int)DialogButtonType.Positive)?.SetTextColor(new Android.Graphics.Color(globalButtonTextColor.Value.R, globalButtonTextColor.Value.G, globalButtonTextColor.Value.B, globalButtonTextColor.Value.A));
                alertDialog.GetButton((int)DialogButtonType.Negative)?.SetTextColor(new Android.Graphics.Color(globalButtonTextColor.Value.R, globalButtonTextColor.Value.G, globalButtonTextColor.Value.B, globalButtonTextColor.Value.A));
                alertDialog.GetButton((int)DialogButtonType.Neutral)?.SetTextColor(new Android.Graphics.Color(globalButtonTextColor.Value.R, globalButtonTextColor.Value.G, globalButtonTextColor.Value.B, globalButtonTextColor.Value.A));
            }

            // Cancel and a plain dismissal both give null, so the caller cannot tell them apart.
            return await taskCompletionSource.Task;
        }


        /// <summary>
        /// Returns an array of the same length as actions, with index i holding the label of
        /// element i.
        /// </summary>
        string[] GetActionsNames<T>(T[] actions)
        {
            string[] actionNames = new string[actions.Length];
            for(int actionIndex = 0; actionIndex < actions.Length; actionIndex++)
            {
                // Labels come from ToString, so a null element throws here.
                actionNames[actionIndex] = actions[actionIndex].ToString();
            }
            return actionNames;
        }

		/// <summary>
		/// Hands plain text to the system share chooser; nothing is returned about the target the
		/// user picks.
		/// </summary>
		public void ShareText(string textToShare)
		{
			var intent = new Intent(Intent.ActionSend);
			intent.SetType("text/plain");
			intent.PutExtra(Android.Content.Intent.ExtraText, textToShare);
			// The chooser title is fixed and not localised.
			var chooser = Intent.CreateChooser(intent, "Share with");
			// Android requires the NewTask flag when an activity is started from a context that is
			// not an Activity, such as the application.
			if (!(context is Activity))
			{
				chooser.AddFlags(ActivityFlags.NewTask);
			}
			context.StartActivity(chooser);
		}


		/// <summary>
		/// True only for dialogs held in the static field, which the two-button ShowDialog
		/// overloads set; entry dialogs and action sheets use locals and never count.
		/// </summary>
		public bool IsDialogPresented
		{
			get
			{
				return dialog != null && dialog.IsShowing;
			}
		}





	}
}
