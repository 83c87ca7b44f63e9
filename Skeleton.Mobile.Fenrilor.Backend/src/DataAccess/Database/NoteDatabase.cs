/*
 * Repository for Note rows with nothing added to FenrilorDatabase.
 */
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database
{
    internal class NoteDatabase : FenrilorDatabase<Note>
    {
    }
}
