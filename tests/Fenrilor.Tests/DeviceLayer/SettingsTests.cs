/*
 * Checks how the device's ISettings stores values. DateTime comes back to the millisecond, a long
 * of ticks reads back as a UTC DateTime, a decimal is kept as float, and the generic GetVariable
 * goes to the overload of its type. All tests share the TestHost settings, so each uses its own
 * key.
 */
using System;
using Xunit;

namespace Fenrilor.Tests.DeviceLayer
{
    public class SettingsTests
    {
        private readonly Skeleton.Mobile.Framework.Device.Data.ISettings settings = TestHost.Device.Settings;

        [Fact]
        public void DateTimeComesBackToTheMillisecond()
        {
            var saved = new DateTime(2024, 5, 17, 13, 45, 30, 123, DateTimeKind.Local).AddTicks(4567);

            settings.SetVariable(saved, "date");

            // 4567 ticks is under one millisecond, so those ticks are lost, and the value read
            // equals the saved one minus them.
            Assert.Equal(saved.AddTicks(-4567), settings.GetVariable("date", DateTime.MinValue));
        }

        [Fact]
        public void MissingDateTimeGivesTheDefault()
        {
            Assert.Equal(DateTime.MinValue, settings.GetVariable("no date", DateTime.MinValue));
        }

        [Fact]
        public void DateTimeStoredAsTicksIsReadAsUtc()
        {
            var saved = new DateTime(2023, 1, 2, 3, 4, 5, DateTimeKind.Utc);

            // Stores a long rather than a DateTime, and reading it as a DateTime takes it as ticks
            // with UTC kind.
            settings.SetVariable(saved.Ticks, "ticks date");

            DateTime read = settings.GetVariable("ticks date", DateTime.MinValue);
            Assert.Equal(saved, read);
            Assert.Equal(DateTimeKind.Utc, read.Kind);
        }

        [Fact]
        public void DecimalIsKeptAsFloat()
        {
            settings.SetVariable(12.5m, "price");

            Assert.Equal(12.5f, settings.GetVariable("price", 0f));
            // 12.5 is exact as a float, so both reads match the saved decimal.
            Assert.Equal(12.5m, settings.GetVariable("price", 0m));
        }

        [Fact]
        public void GenericGetVariableGoesToTheOverloadOfItsType()
        {
            settings.SetVariable(2025, "year");
            settings.SetVariable(new DateTime(2025, 6, 1), "since");

            Assert.Equal(2025, settings.GetVariable<int>("year", 2016));
            // A missing key gives back the default that was passed in.
            Assert.Equal(2016, settings.GetVariable<int>("no year", 2016));
            Assert.Equal(new DateTime(2025, 6, 1), settings.GetVariable<DateTime>("since", DateTime.MinValue));
        }
    }
}
