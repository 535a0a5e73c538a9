/*
 * Checks CompareNomToMeas on a circle read from host replies, tracing which named values differ
 * between nominal and measured by more than the given deviation.
 */
using System.Linq;
using SYBETRO.PW.PWObjects.Attributes.NomMeasCompare;
using Xunit;

namespace SYBETRO.PW.Tests
{
    public class NomMeasTests
    {
        [Fact]
        public void NominalAgainstMeasuredReportsWhatIsOffByMoreThanTheDeviation()
        {
            Host.Start("TREEVIEW FEATURE NAME ALL ( { \"c1\" } )\n"
                + "TREEVIEW FEATURE PROPERTIES TYPE ( \"Circle\", \"c1\" )\n"
                + "TREEVIEW NAME EXIST ( \"c1_nom\", 1 )\n"
                + "TREEVIEW OBJECT PROPERTIES DIMENSION MEASURED ( \"3D Distance\", 0.005, \"c1\" )\n"
                + string.Concat(new[] { ("Diameter", "10", "10.05"), ("X", "1", "1.000012"), ("Y", "2", "2"), ("Z", "3", "3.2"),
                    ("I", "0", "0"), ("J", "0", "0.02"), ("K", "1", "1") }.Select(d =>
                    $"TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( \"{d.Item1}\", {d.Item2}, \"c1\" )\n"
                    + $"TREEVIEW OBJECT PROPERTIES DIMENSION MEASURED ( \"{d.Item1}\", {d.Item3}, \"c1\" )\n")));
            var circle = new CPWMeasure().RecoverObjects().GetObject("c1");

            string Differences(double deviation) => string.Join(", ", circle.CompareNomToMeas(deviation).Differences.Select(d => d.FullName));

            // The comparers made for one deviation must not be kept for another one.
            Assert.Equal("Position.Z", Differences(0.1));
            // Diameter is off by 0.05 and J by 0.02, so both appear at 0.01. Z is off by 0.2 and
            // appears at every deviation tried.
            Assert.Equal("Diameter, Normal.J, Position.Z", Differences(0.01));
            // Distance3D has only a measured value of 0.005 and no nominal line, so it appears at
            // 0.001 but not at 0.01.
            Assert.Equal("Diameter, Normal.J, Distance3D, Position.Z", Differences(0.001));
            Assert.Equal("Position.Z", Differences(0.1));
            // X differs by 0.000012, which is above 0.00001 but below 0.000015.
            Assert.Contains("Position.X", Differences(0.00001));
            Assert.DoesNotContain("Position.X", Differences(0.000015));
        }
    }
}
