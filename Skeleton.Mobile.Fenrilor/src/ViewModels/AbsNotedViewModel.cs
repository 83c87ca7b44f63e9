using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// Detail with the user's own note, stored per entity id and note type. Subclasses set
    /// entityId and noteType in their constructor.
    /// </summary>
    public abstract class AbsNotedViewModel : CancellationViewModel
    {
        protected int entityId;
        protected NoteType noteType;

        private string note;

        /// <summary>
        /// The note as last loaded or saved, against which edits count as unsaved.
        /// </summary>
        private string savedNote;

        /// <summary>
        /// Bound two-way to the note editor.
        /// </summary>
        public string Note
        {
            get { return note; }
            set
            {
                note = value;
                OnPropertyChanged(nameof(Note));
                OnPropertyChanged(nameof(IsNoteUnsaved));
            }
        }

        /// <summary>
        /// Null and an empty text count as the same note.
        /// </summary>
        public bool IsNoteUnsaved => (Note ?? string.Empty) != (savedNote ?? string.Empty);

        protected override async Task<bool> LoadDataInternal()
        {
            var result = await base.LoadDataInternal();

            await LoadNote();

            return result;
        }

        /// <summary>
        /// Reads the stored note into the editor, dropping any edits.
        /// </summary>
        public async Task LoadNote()
        {
            var manager = new NoteManager();
            using (new ManagerAssistant(this, manager, string.Empty, false, false, true, true))
            {
                savedNote = await manager.GetNote(entityId, noteType);
            }

            Note = savedNote;
        }

        /// <summary>
        /// After a successful save the lists showing note marks are told through "RefreshNotes".
        /// </summary>
        public async Task SaveNote()
        {
            bool saved;
            var manager = new NoteManager();
            using (new ManagerAssistant(this, manager, string.Empty, true, false, true, true))
            {
                saved = await manager.SaveNote(entityId, noteType, Note);
            }

            if (saved)
            {
                savedNote = Note;
                OnPropertyChanged(nameof(IsNoteUnsaved));
                MessagingCenter.Send<AbsNotedViewModel>(this, "RefreshNotes");
            }
        }
    }
}
