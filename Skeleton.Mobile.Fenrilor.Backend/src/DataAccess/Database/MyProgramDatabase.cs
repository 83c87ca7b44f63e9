/*
 * Repository for MyProgramItem rows; GetMyProgram builds the list of every row inside Task.Run, so
 * the read runs on a thread-pool thread rather than the caller's.
 */
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database
{
    internal class MyProgramDatabase : FenrilorDatabase<MyProgramItem>
    {
        public Task<List<MyProgramItem>> GetMyProgram()
        {
            return Task.Run(() => GetItems().ToList());
        }
    }
}
