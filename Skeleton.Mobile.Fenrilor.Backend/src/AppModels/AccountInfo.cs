/*
 * Pairs an Account record with an AcountDataSource value in one internal holder.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;

namespace Skeleton.Mobile.Fenrilor.Backend.AppModels
{
    internal class AccountInfo
    {
        public AcountDataSource Source { get; set; }
        public Account AccountData { get; set; }
    }
}
