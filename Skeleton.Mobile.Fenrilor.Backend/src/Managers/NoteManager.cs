/*
 * Stores and reads one text note for each pair of entity id and note type in the local note table,
 * running each database call off the calling thread through Task.Run. SaveNote replaces a note by
 * deleting every row for the pair before inserting the new one, so GetNote normally finds at most
 * one match. Failures go to HandleException, after which GetNote yields an empty string and
 * SaveNote yields false.
 */
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Framework.Data.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class NoteManager : AbsManager
    {

        public async Task<string> GetNote(int entityId,NoteType noteType)
        {
            var database = new NoteDatabase();

            try
            {
                List<Note> notes = new List<Note>();

                await Task.Run(() =>
                {
                    notes = database.GetItems().Where(note => note.EntityId == entityId && note.NoteType == noteType).ToList();
                });

                // When no note is stored, the result is an empty string, the same value a failed
                // read returns.
                if (notes.Count > 0)
                    return notes.First().Text;
                else
                    return "";

            }
            catch (Exception ex)
            {
                await this.HandleException(ex, true);
                return "";
            }
        }


        public async Task<bool> SaveNote(int entityId, NoteType noteType, string text)
        {
            var database = new NoteDatabase();

            try
            {
                var note = new Note()
                {
                    EntityId = entityId,
                    NoteType = noteType,
                    Text = text
                };

                // Deleting first keeps a single row per entity and type. Without it, several rows
                // could match and GetNote would return whichever one the table lists first.
                await Task.Run(() =>
                {
                    //delete existing notes for this entity and note type
                    database.Connection.CreateCommand("DELETE FROM Note WHERE EntityId=? AND NoteType=?", entityId, noteType).ExecuteNonQuery();
                    database.InsertItem(note, true);
                });

                return true;
            }
            catch (Exception ex)
            {
                await this.HandleException(ex, true);
                return false;
            }
        }
    }
}
