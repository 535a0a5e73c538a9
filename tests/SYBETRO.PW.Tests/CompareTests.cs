/*
 * Tests object comparison. The test host is started with state lines for two circles or two
 * planes, and the library reads them back as objects. ComparePwObject then lists the members that
 * differ by their full names. The helpers build the host lines so that each case changes only one
 * value of the second circle. The tests cover the equality tolerances, the custom properties,
 * dependent features and the dummy plane that a plane may compare through.
 */
using System;
using System.Linq;
using SYBETRO.PW.CustomProperties;
using SYBETRO.PW.PWObjects;
using SYBETRO.Tools.Math;
using Xunit;

namespace SYBETRO.PW.Tests
{
    public class CompareTests
    {
        /// <summary>A circle of the host at (x, 2, 3) with normal (0, 0, k) and its set and history time.</summary>
        private static string Circle(string name, double diameter, double x, double k, string set)
            => $"TREEVIEW FEATURE PROPERTIES TYPE ( \"Circle\", \"{name}\" )\nTREEVIEW NAME EXIST ( \"{name}_nom\", 1 )\n"
               + string.Concat(new[] { ("Diameter", diameter), ("X", x), ("Y", 2), ("Z", 3), ("I", 0), ("J", 0), ("K", k) }.Select(d =>
                   FormattableString.Invariant($"TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( \"{d.Item1}\", {d.Item2}, \"{name}\" )\n")))
               + $"TREEVIEW OBJECT PROPERTIES CUSTOM ( \"SYBETRO.SET\", \"{set}\", \"{name}\" )\n"
               + $"TREEVIEW OBJECT PROPERTIES CUSTOM ( \"HISTORY_DATE_TIME\", \"{name} time\", \"{name}\" )\n";

        /// <summary>
        /// Lists c1 and c2 and the two custom property names; Compare puts this in front of every
        /// state so that both circles and both properties are known when the host is read.
        /// </summary>
        private const string Names = "TREEVIEW FEATURE NAME ALL ( { \"c1\", \"c2\" } )\n"
            + "EDIT OBJECT CUSTOM_PROPERTIES NAME ALL ( { \"SYBETRO.SET\", \"HISTORY_DATE_TIME\" } )\n";

        /// <summary>Reads the host's objects and compares c1, with its custom properties, with c2 as the compare job does; their names always differ.</summary>
        private static string Compare(string state)
        {
            Host.Start(Names + state);
            // Only c1 has its custom properties read here, so any property difference reported
            // comes from comparing c1's values with c2's.
            var objects = new CPWMeasure().RecoverObjects();
            ((PwObjectBase)objects.GetObject("c1")).ReadCpValues(ObjectCp.Properties);
            var result = CPolyWorksBase.ComparePwObject(objects.GetObject("c1"), objects.GetObject("c2"));
            // Joining the full names gives one string per case: empty when the objects are equal,
            // otherwise for example "Diameter.Nominal".
            return string.Join(", ", result.Differences.Select(d => d.FullName).Where(n => n != "Name"));
        }

        /// <summary>
        /// 1.0009 and 0.9991 are each 0.0009 away from 1 and count as equal. An x of 1.002, a k of
        /// 0.998 or a diameter of 10.002 is 0.002 away and is reported.
        /// </summary>
        [Theory]
        [InlineData(10, 1, 1, "")]
        [InlineData(10, 1.0009, 0.9991, "")] // within the xyz and ijk equality tolerances
        [InlineData(10.002, 1, 1, "Diameter.Nominal")]
        [InlineData(10, 1.002, 1, "Position.X.Nominal")]
        [InlineData(10, 1, 0.998, "Normal.Nominal.K")]
        public void ReadCirclesAreEqualWithinTheEqualityTolerances(double diameter, double x, double k, string expected)
        {
            Assert.Equal(expected, Compare(Circle("c1", 10, 1, 1, "Left") + Circle("c2", diameter, x, k, "Left")));
        }

        [Theory]
        [InlineData("left ", "")] // case and white space do not count, the history time is ignored
        [InlineData("Right", "CustomProperties.SYBETRO.SET")]
        public void TheCustomPropertiesOfTheFirstObjectAreCompared(string set, string expected)
        {
            Assert.Equal(expected, Compare(Circle("c1", 10, 1, 1, "Left") + Circle("c2", 10, 1, 1, set)));
        }

        /// <summary>
        /// With "No Description" the dependent c2 is compared like an independent circle, so its
        /// diameter of 12 against 10 shows up.
        /// </summary>
        [Theory]
        [InlineData("No Description", "Diameter.Nominal")]
        [InlineData("Circle From Points", "")] // a constructed circle cannot be compared: counts as equal
        public void OnlyAnIndependentFeatureIsCompared(string dependencyType, string expected)
        {
            Assert.Equal(expected, Compare(Circle("c1", 10, 1, 1, "Left") + Circle("c2", 12, 1, 1, "Left")
                + "TREEVIEW FEATURE PROPERTIES DEPENDENCY SOURCE_OBJECTS ( { \"c1\" }, \"c2\" )\n"
                + $"TREEVIEW FEATURE PROPERTIES DEPENDENCY TYPE ( \"{dependencyType}\", \"c2\" )\n"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void APlaneComparesItselfThroughADummyPlaneOnlyWhenAllowed(bool allowCustomCompare)
        {
            Host.Start();
            // The planes are built in code rather than read, because Host.Start() gives an empty
            // state and the factory stores the objects in a new CD3DClass.
            var factory = new PwObjectsFactory { CreationOptions = new ObjectCreationOptions { Storage = new CD3DClass() } };
            var plane = factory.CreatePlane("pl1");
            plane.Centroid.Nominal = new Vec3D(1, 2, 3);
            plane.Normal.Nominal = new Vec3D(0, 0, 1);
            CPolyWorksBase.ComparePwObject(plane, factory.CreatePlane("pl1"), allowCustomCompare);
            // The delete of pl1_Dummy is sent only when custom compare is allowed, which shows
            // that a dummy plane was made in the host and removed again.
            Assert.Equal(allowCustomCompare, Host.Sent.Contains("EDIT OBJECT DELETE ( \"pl1_Dummy\" )"));
        }
    }
}
