/*
 * Reports whether the device clock has passed a fixed hard-coded moment.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using System;

namespace Skeleton.Mobile.Fenrilor.Backend.Configuration
{
    public static class LoginConfig
    {
        public static bool IsTimeToShowLogin
        {
            get
            {
                int year = 2021;
                int month = 10;
                int day = 27;

                int hour = 20;
                int min = 00;
                int sec = 00;

                // DateTime.Now is local time and the cutoff has no time zone, so the switch
                // happens at that wall-clock time in each device's own zone.
                return DateTime.Now > new DateTime(year, month, day, hour, min, sec);
            }
        }
    }
}
