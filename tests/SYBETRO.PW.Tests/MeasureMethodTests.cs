/*
 * Checks which measure methods ObjectMeasureMethods.VwMeasMethods builds from the host's Object
 * Measurement macro scripts for a given host version, and which names IsProperVwMeasureMethod
 * accepts.
 */
using System.Linq;
using Xunit;

namespace SYBETRO.PW.Tests
{
    public class MeasureMethodTests
    {
        private const string Relative = "SYBETRO Measure CP relative [not updateable]";

        /// <summary>
        /// Builds the host reply that lists the given names as the Object Measurement macro
        /// scripts.
        /// </summary>
        private static string Scripts(params string[] names)
            => "MACRO_SCRIPT NAME ALL ( \"Object Measurement\", { \"" + string.Join("\", \"", names) + "\" } )\n";

        [Fact]
        public void MeasureMethodsJobListsTheInstalledMethods()
        {
            Host.Start(Scripts(Relative));
            // One installed relative script yields these six methods, in this order.
            Assert.Equal(new[] { "Extract relative", "Probe relative", "BA", "BH", "BK", "Generic" }, ObjectMeasureMethods.VwMeasMethods.Value.Keys);
            Assert.True(ObjectMeasureMethods.IsProperVwMeasureMethod("BA"));
            Assert.Contains("MACRO_SCRIPT NAME ALL GET ( \"Object Measurement\", names )", Host.Sent);
        }

        /// <summary>
        /// A listed script maps to a method only within its version range. 18.5 and 19.9 find none
        /// here, 19.4 finds BA under the name without V2, and 19.5 finds it under the V2 name.
        /// </summary>
        [Theory]
        [InlineData("18.5", "CNC Probe MELLETOR BA", "")]
        [InlineData("19.4", "CNC Probe MELLETOR BA", "BA")]
        [InlineData("19.5", "CNC Probe MELLETOR BA V2", "BA")]
        [InlineData("19.8", "CNC Probe MELLETOR BH V2", "BH")]
        [InlineData("19.9", "CNC Probe MELLETOR BA V2", "")]
        [InlineData("19.8", "CNC Probe CP relative V2", "Generic")]
        public void EachVersionRangeKeepsItsOwnInstalledMacros(string version, string listedScript, string expected)
        {
            Host.Start(Scripts(listedScript, "Other script"), version);
            Assert.Equal(expected, string.Join(", ", ObjectMeasureMethods.VwMeasMethods.Value.Keys));
        }

        /// <summary>
        /// With the relative script installed, bh matches in any case and relative alone is
        /// accepted, while Extract BA and BM are not.
        /// </summary>
        [Theory]
        [InlineData("bh", true)]
        [InlineData("relative", true)]
        [InlineData("Probe relative", true)]
        [InlineData("Extract BA", false)]
        [InlineData("BM", false)]
        public void ProperMeasureMethodIsAKeyOrExtractPlusAKey(string name, bool proper)
        {
            Host.Start(Scripts(Relative));
            Assert.Equal(proper, ObjectMeasureMethods.IsProperVwMeasureMethod(name));
        }
    }
}
