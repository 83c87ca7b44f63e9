/*
 * Maps an event type to the manager that handles its items, so callers work through
 * IFenrilorItemManager without knowing the concrete class. The two managers are created once, when
 * the class is first used, and are shared by every caller.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers.Interfaces;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using System;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers.Factories
{
    public static class FenrilorManagerFactory
    {
        private static FilmManager filmManager = new FilmManager();
        private static FilmPackageManager packageManager = new FilmPackageManager();
        public static IFenrilorItemManager GetFenrilorManager(EventType type)
        {
            switch (type)
            {
                case EventType.Film:
                    {
                        return filmManager;
                    }
                case EventType.Package:
                    {
                        return packageManager;
                    }
                default:
                    // Any type other than Film or Package throws here instead of returning null.
                    throw new NotImplementedException($"Manager for {type} type is not implemented");
            }
        }
    }
}
