/*
 * Tests run an external program that writes temperature, fan and voltage lists into shared memory,
 * then build a Speedfan and check its string results. Temperatures and voltages are published as
 * hundredths and fans as whole RPM, and the reader returns them without trailing zeros.
 */
using System;
using System.Diagnostics;
using Xunit;

namespace SpeedfanReader.Tests
{
    // One class: the tests share SpeedFan's one shared-memory block, so they must not run in parallel.
    public class SpeedfanTests
    {
        // Publishes readings with the SpeedFan stand-in, or withdraws them when given none.
        private static void Publish(params String[] lists)
        {
            // Waiting for exit makes sure the readings are in place before the next Speedfan is
            // built.
            Process.Start(AppContext.BaseDirectory + "../../../../../stubs/speedfan", lists).WaitForExit();
        }

        [Fact]
        public void Temperatures()
        {
            // The arguments are temperatures, fans and voltages, in that order. Here 4550
            // hundredths becomes "45.5" and 3800 becomes "38".
            Publish("4550,3800", "", "");
            Speedfan speedfan = new Speedfan();
            Assert.Equal(2, speedfan.GetTemperatureCount());
            Assert.Equal("45.5", speedfan.GetTemperature(0));
            Assert.Equal("38", speedfan.GetTemperature(1));
        }

        [Fact]
        public void FanSpeeds()
        {
            Publish("", "1200,950", "");
            Speedfan speedfan = new Speedfan();
            Assert.Equal(2, speedfan.GetFanSpeedCount());
            Assert.Equal("1200", speedfan.GetFanSpeed(0));
            Assert.Equal("950", speedfan.GetFanSpeed(1));
        }

        [Fact]
        public void Voltages()
        {
            // 1210 becomes "12.1" and 500 becomes "5".
            Publish("", "", "1210,330,500");
            Speedfan speedfan = new Speedfan();
            Assert.Equal(3, speedfan.GetVoltagesCount());
            Assert.Equal("12.1", speedfan.GetVoltage(0));
            Assert.Equal("3.3", speedfan.GetVoltage(1));
            Assert.Equal("5", speedfan.GetVoltage(2));
        }

        [Fact]
        public void RefreshReadsNewReadings()
        {
            Publish("", "", "");
            Speedfan speedfan = new Speedfan();
            // The existing object keeps its earlier snapshot of zero readings until Refresh reads
            // the block again.
            Publish("4550", "", "");
            Assert.Equal(0, speedfan.GetTemperatureCount());
            speedfan.Refresh();
            Assert.Equal("45.5", speedfan.GetTemperature(0));
        }

        [Fact]
        public void IndexPastCountAndSpeedfanWithdrawn()
        {
            Publish("4550", "1200", "1210");
            Speedfan speedfan = new Speedfan();
            // Each getter returns "0", rather than throwing, for an index at or past its count.
            Assert.Equal("0", speedfan.GetTemperature(1));
            Assert.Equal("0", speedfan.GetFanSpeed(1));
            Assert.Equal("0", speedfan.GetVoltage(1));
            // Once the readings are withdrawn, Refresh leaves every count at zero.
            Publish();
            speedfan.Refresh();
            Assert.Equal(0, speedfan.GetTemperatureCount());
            Assert.Equal(0, speedfan.GetFanSpeedCount());
            Assert.Equal(0, speedfan.GetVoltagesCount());
        }
    }
}
