/*
 * Checks that UnitsObject turns a data block version and flow, time and total unit indexes into
 * descriptions and conversion factors, that a bad version or index gives empty values, and that
 * RefreshFromGlobals takes its indexes from the settings.
 */
using Xunit;

namespace FlowInspector3.Tests
{
    public class UnitsTests
    {
        [Fact]
        public void UnitsObjectGivesDescriptionsAndFactorsForItsIndexes()
        {
            // 0.003785412 is cubic metres per US gallon, and the × 60 turns a rate per minute into
            // one per hour.
            var units = new UnitsObject(1, 3, 2, 7);   // m³ per hour, totals in m³

            Assert.True(units.Valid);
            Assert.False(units.AreAllUnitsDefault());
            Assert.Equal(("m³/H", 0.003785412 * 60.0), units.PulseToFlowValuesForIndexes);
            Assert.Equal(("m³", 0.003785412), units.TotalValuesForIndex);
            // The exporting forms write ³ as 3.
            Assert.Equal(("m3/H", "m3"), (units.PulseToFlowDescriptionForIndexesForTextExporting, units.TotalDescriptionForIndexForTextExporting));

            var defaults = new UnitsObject(1, 0, 1, 0);
            Assert.True(defaults.AreAllUnitsDefault());
            Assert.Equal(("G/M", 1.0), defaults.PulseToFlowValuesForIndexes);
        }

        /// <summary>
        /// Version 2, flow index 9, time index 4 and total index 15 are each out of range on their
        /// own.
        /// </summary>
        [Theory]
        [InlineData(2, 0, 1, 0)]    // unsupported data block version
        [InlineData(1, 9, 1, 0)]
        [InlineData(1, 0, 4, 0)]
        [InlineData(1, 0, 1, 15)]
        public void UnitsObjectWithABadVersionOrIndexGivesNoValues(byte version, int flow, int time, int total)
        {
            var units = new UnitsObject(version, flow, time, total);

            Assert.False(units.Valid);
            Assert.Equal(("", 0.0), units.PulseToFlowValuesForIndexes);
            Assert.Equal(("", 0.0), units.TotalValuesForIndex);
        }

        [Fact]
        public void RefreshFromGlobalsTakesTheSettingsUnitsAndTheProgramsVersion()
        {
            // Built with version 2, which alone makes it invalid; it is valid after refreshing, so
            // the refresh also replaces the version.
            var units = new UnitsObject(2, 0, 1, 0);
            (Globals.Settings_FlowUnitsIndex, Globals.Settings_TimeUnitsIndex, Globals.Settings_TotalUnitsIndex) = (1, 3, 4);
            try
            {
                units.RefreshFromGlobals();
            }
            finally
            {
                (Globals.Settings_FlowUnitsIndex, Globals.Settings_TimeUnitsIndex, Globals.Settings_TotalUnitsIndex) = (0, 1, 0);
            }

            // The globals were restored before these asserts, so the units must keep the indexes
            // read during the refresh.
            Assert.True(units.Valid);
            Assert.Equal(("L/D", "kL"), (units.PulseToFlowDescriptionForIndexes, units.TotalDescriptionForIndex));
        }
    }
}
