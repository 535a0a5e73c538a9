/*
 * Tests CsvTolerances both ways: naming the tolerance sets found on objects, and setting defined
 * tolerances back onto objects by name and by file. Circle builds a tolerated, named circle in a
 * CD3DClass, and Names flattens a storage into "name: tolerance name" pairs for one-line asserts.
 * One test reads its objects from scripted host lines instead.
 */
using System.Linq;
using SYBETRO.PW.CustomProperties;
using SYBETRO.PW.PWObjects;
using SYBETRO.PW.PWObjects.Attributes;
using Xunit;

namespace SYBETRO.PW.Tests
{
    public class ToleranceTests
    {
        /// <summary>
        /// These are the tolerance type codes as ints, passed to AddTolerance as the type of each
        /// tolerance.
        /// </summary>
        private const int Diameter = (int)PWCSV.EquationOp.TolTypeDiameter, X = (int)PWCSV.EquationOp.TolTypeX;

        /// <summary>A circle of the storage with the tolerance name it gives and its diameter and X tolerances (0: none).</summary>
        private static ICircle Circle(CD3DClass storage, string name, string tolName, double diameterTol = 0, double xTol = 0)
        {
            var c = new PwObjectsFactory { CreationOptions = new ObjectCreationOptions { Storage = storage } }.CreateCircle(name);
            ((PwObjectBase)c).SetCPVal(ObjectCustomProperties.ToleranceName, tolName);
            if (diameterTol > 0) c.Diameter.Tolerance = new DimensionTolerance(-diameterTol, diameterTol);
            // The X tolerance goes in through the position's lower and upper x bounds and is read
            // back as Position.X.Tolerance.
            if (xTol > 0) { c.Position.Tolerance.Lower.x = -xTol; c.Position.Tolerance.Upper.x = xTol; }
            storage.AddObject(c);
            return c;
        }

        /// <summary>
        /// Objects appear in storage order, and an empty tolerance name leaves just "name: ", as
        /// for h below.
        /// </summary>
        private static string Names(CD3DClass storage)
            => string.Join(", ", storage.PwObjects.Select(o => o.Name + ": " + o.GetCPVal(ObjectCustomProperties.ToleranceName)));

        [Fact]
        public void TheReadObjectsGetTheNamesOfTheirToleranceSets()
        {
            // Both circles get Diameter limits of ±0.1; only c2 also gets X limits of ±0.5 and the
            // tolerance name HOLE.
            Host.Start("TREEVIEW FEATURE NAME ALL ( { \"c1\", \"c2\" } )\n"
                + "EDIT OBJECT CUSTOM_PROPERTIES NAME ALL ( { \"SYBETRO.TOLERANCE_NAME\" } )\n"
                + string.Concat(new[] { "c1", "c2" }.Select(c => $"TREEVIEW FEATURE PROPERTIES TYPE ( \"Circle\", \"{c}\" )\n"
                    + $"TREEVIEW NAME EXIST ( \"{c}_nom\", 1 )\nMEASURE CONTROL NAME ALL ( {{ \"Diameter\", \"X\" }}, \"{c}\" )\n"
                    + $"MEASURE CONTROL TOLERANCE_ZONE LIMITS ( \"Diameter\", 0.1, 0, 0, -0.1, \"{c}\" )\n"))
                + "MEASURE CONTROL TOLERANCE_ZONE LIMITS ( \"X\", 0.5, 0, 0, -0.5, \"c2\" )\n"
                + "TREEVIEW OBJECT PROPERTIES CUSTOM ( \"SYBETRO.TOLERANCE_NAME\", \"HOLE\", \"c2\" )\n");
            var objects = new CPWMeasure().RecoverObjects();
            new CsvTolerances().RefreshTolerancesFromObjects(objects);
            // c1 has no name, so it gets a generated one; c2's two tolerances form a set that
            // keeps HOLE.
            Assert.Equal("c1: AUTOTOL_0_DIA, c2: HOLE", Names(objects));
        }

        [Fact]
        public void EqualToleranceSetsShareANameAndANameGivenTwiceIsReplaced()
        {
            var storage = new CD3DClass();
            Circle(storage, "a", "", 0.1);
            Circle(storage, "b", "PIN", 0.1); // same set as a: a's name
            Circle(storage, "c", "PIN", 0.2);
            Circle(storage, "d", "PIN", 0.3); // PIN is taken by c's group
            Circle(storage, "e", "HOLE", 0.1, 0.5);
            Circle(storage, "f", "HOLE", 0.2, 0.5); // HOLE is taken by e's group
            Circle(storage, "g", "", 0.2, 0.5); // same set as f
            Circle(storage, "h", "", 0); // no tolerance: keeps its name
            new CsvTolerances().RefreshTolerancesFromObjects(storage);
            // A single diameter set takes the asked name plus _DIA or an AUTOTOL name, and a group
            // takes the bare name or an AUTOTG one. b joins a's set and so takes a's name, d and f
            // ask for names other sets hold, and h stays empty.
            Assert.Equal("a: AUTOTOL_0_DIA, b: AUTOTOL_0_DIA, c: PIN_DIA, d: AUTOTOL_2_DIA, e: HOLE, f: AUTOTG_4, g: AUTOTG_4, h: ", Names(storage));
        }

        [Fact]
        public void AGroupOrASingleToleranceIsSetOnTheObjectsNamingIt()
        {
            var storage = new CD3DClass();
            var grouped = Circle(storage, "a", "G");
            var single = Circle(storage, "b", "DIA");
            var unnamed = Circle(storage, "c", "");
            var tolerances = new CsvTolerances();
            tolerances.AddTolerance("DIA", Diameter, -0.1, 0.1);
            tolerances.AddTolerance("PX", X, -1, 1);
            tolerances.AddTolerance("PX", X, -2, 2); // the first definition wins
            tolerances.AddToleranceGroup("G", new[] { "DIA", "PX" });
            // The tolerances are applied with no file name; a names group G, b names the single
            // DIA, and c names nothing.
            tolerances.SetTolerances(null, storage);

            // The group gives a both its members, with PX at its first bounds of ±1.
            Assert.Equal((-0.1, 0.1, -1.0, 1.0), (grouped.Diameter.Tolerance.Lower, grouped.Diameter.Tolerance.Upper, grouped.Position.X.Tolerance.Lower, grouped.Position.X.Tolerance.Upper));
            Assert.Equal((-0.1, 0.1), (single.Diameter.Tolerance.Lower, single.Diameter.Tolerance.Upper));
            // IsProper is false where no tolerance was set: b's X and c's diameter.
            Assert.False(single.Position.X.Tolerance.IsProper() || unnamed.Diameter.Tolerance.IsProper());
        }

        [Theory]
        [InlineData("plan.CSV", true)]
        [InlineData("other.csv", false)]
        [InlineData(null, true)] // an object of no file takes the tolerances of any file
        public void TolerancesOfAFileAreSetOnTheObjectsOfThatFile(string filename, bool applied)
        {
            var storage = new CD3DClass();
            var circle = Circle(storage, "a", "DIA");
            // With a null filename no Filename property is set at all, which is the no-file case.
            if (filename != null)
                ((PwObjectBase)circle).SetCPVal(ObjectCustomProperties.Filename, filename);
            var tolerances = new CsvTolerances();
            tolerances.AddTolerance("DIA", Diameter, -0.1, 0.1);
            // plan.CSV differs from plan.csv only in case and still matches; other.csv does not.
            tolerances.SetTolerances("plan.csv", storage);
            Assert.Equal(applied, circle.Diameter.Tolerance.IsProper());
        }
    }
}
