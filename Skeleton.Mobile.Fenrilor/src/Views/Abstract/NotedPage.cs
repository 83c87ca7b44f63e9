/*
 * Adds note editing to a page whose subclass supplies editor and viewModel. When the editor gains
 * focus the current toolbar is saved and replaced by Cancel and Confirm items. When it loses focus
 * the old toolbar is restored after 200 ms, and an unsaved note prompts the user to save or
 * reload. The saving flag keeps that prompt from appearing while a Cancel or Confirm action is
 * running. Focus handlers are attached in OnAppearing and removed in OnDisappearing.
 */
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Framework.Controls.Forms.ProgressIndication;
using Skeleton.Mobile.Framework.Controls.Forms.Inputs;
using Skeleton.Mobile.Fenrilor.Tools;
using System;
using System.Collections.Generic;
using Skeleton.Mobile.Framework.Device;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Fenrilor.Views.Abstract
{
    public abstract class NotedPage : FenrilorPage
    {
        protected ExpandableEditor editor;
        protected AbsNotedViewModel viewModel;
        /// <summary>
        /// Snapshot of the toolbar taken on focus; it stays null until the editor is first focused.
        /// </summary>
        List<Xamarin.Forms.ToolbarItem> oldToolBar;
        List<Xamarin.Forms.ToolbarItem> noteToolBar;
        /// <summary>
        /// True only while a Cancel or Confirm action is awaiting the view model.
        /// </summary>
        bool saving;
        public NotedPage()
        {
            saving = false;
            noteToolBar = new List<Xamarin.Forms.ToolbarItem>();
            var cancelNoteItem = new Xamarin.Forms.ToolbarItem
            {
                Text = "Cancel".LocalizeResx(),
                IconImageSource = ToolbarFontImageSourceFactory.GetAwesomeSolidIcon("\uf00d"),
                Order = Xamarin.Forms.ToolbarItemOrder.Primary,
            };
            // Cancel reloads the note from the view model, which discards the edits.
            cancelNoteItem.Clicked += CancelNoteEdit;

            var confirmNoteItem = new Xamarin.Forms.ToolbarItem
            {
                Text = "Confirm".LocalizeResx(),
                IconImageSource = ToolbarFontImageSourceFactory.GetAwesomeSolidIcon("\uf00c"),
                Order = Xamarin.Forms.ToolbarItemOrder.Primary,
            };
            confirmNoteItem.Clicked += ConfirmNoteEdit;
            noteToolBar.Add(cancelNoteItem);
            noteToolBar.Add(confirmNoteItem);

        }


        public override async Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            if (editor != null)
            {
                // The placeholder uses the same color as the text at half its alpha.
                editor.PlaceholderColor = ((Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["SecondaryBackgroundTextColor"]).MultiplyAlpha(0.5);
                editor.TextColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["SecondaryBackgroundTextColor"];
            }
        }
         
        protected override  void OnAppearing()
        {
            base.OnAppearing();

            if (editor != null)
            {
                // Attached on every appearance and detached in OnDisappearing, so handlers do not
                // pile up across visits.
                editor.Focused += Editor_Focused;
                editor.Unfocused += Editor_Unfocused;
            }
        }

        async void CancelNoteEdit(object sender, EventArgs e)
        {

            saving = true;
            await viewModel.LoadNote();
            saving = false;
        }

        async void ConfirmNoteEdit(object sender, EventArgs e)
        {
            saving = true;
            await viewModel.SaveNote();
            saving = false;
        }


        private async void Editor_Unfocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {

            // Because of this wait, a Cancel or Confirm click that sets saving within 200 ms
            // suppresses the dialog below.
            await Task.Delay(200);
            ToolbarItems.Clear();
            foreach (Xamarin.Forms.ToolbarItem item in oldToolBar)
            {
                ToolbarItems.Add(item);
            }
            if (!saving)
            {
                if (viewModel.IsNoteUnsaved)
                {
                    // A positive answer saves the note; any other answer reloads it and drops the
                    // edits.
                    if (await Device.Instance.Dialogs.ShowDialog("Noted_DialogTitle".LocalizeResx(), "Noted_DialogMessage".LocalizeResx(), "Noted_DialogPossitive".LocalizeResx(), "Noted_DialogNegative".LocalizeResx()) == DialogResult.Positive)
                    {
                        await viewModel.SaveNote();
                    }
                    else
                    {
                        await viewModel.LoadNote();
                    }

                }
            }
        }

        private void Editor_Focused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // A copy is taken because Clear on the next line would otherwise leave nothing to
            // restore.
            oldToolBar = new List<Xamarin.Forms.ToolbarItem>(ToolbarItems);
            ToolbarItems.Clear();
            foreach (Xamarin.Forms.ToolbarItem item in noteToolBar)
            {
                ToolbarItems.Add(item);
            }

        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            if (editor != null)
            {
                editor.Focused -= Editor_Focused;
                editor.Unfocused -= Editor_Unfocused;
            }
        }
    }
}
