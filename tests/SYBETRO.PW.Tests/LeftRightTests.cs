/*
 * Checks CD3DClass.RemoveLeftOrRightObjects, which drops comparison points by side flags but keeps
 * any point that a kept object depends on. That dependency can come from an offset read from the
 * host or from a registered sub object.
 */
using System.Linq;
using SYBETRO.PW.PWObjects;
using Xunit;

namespace SYBETRO.PW.Tests
{
    public class LeftRightTests
    {
        /// <summary>
        /// Builds the host reply lines for one surface comparison point with nominal Y y. When
        /// offsetTo is given, the offset is turned on relative to that point; otherwise it is off.
        /// </summary>
        private static string Cp(string name, double y, string offsetTo = null)
            => $"TREEVIEW COMPARISON_POINT PROPERTIES TYPE ( \"Surface\", \"{name}\" )\n"
               + $"TREEVIEW NAME EXIST ( \"{name}\", 1 )\n"
               + $"TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( \"Surface Point Y\", {y}, \"{name}\" )\n"
               + (offsetTo == null
                   ? $"TREEVIEW COMPARISON_POINT PROPERTIES USE_OFFSET ( \"Off\", \"{name}\" )\n"
                   : $"TREEVIEW COMPARISON_POINT PROPERTIES USE_OFFSET ( \"On\", \"{name}\" )\n"
                     + $"TREEVIEW COMPARISON_POINT PROPERTIES OFFSET RELATIVE ( \"{offsetTo}\", \"{name}\" )\n");

        [Fact]
        public void LeftRightJobRemovesTheLeftSideButKeepsWhatTheRightSideUses()
        {
            Host.Start("TREEVIEW COMPARISON_POINT NAME ALL ( { \"cL1\", \"cR1\", \"cR2\", \"cM1\" } )\n"
                       + Cp("cL1", 250, "cR1") + Cp("cR1", -250) + Cp("cR2", -100) + Cp("cM1", 0));
            var objects = new CPWMeasure().RecoverObjects();

            // Only the first flag is set, so cR2 goes. cR1 stays because cL1 is offset relative to
            // it, and cM1 stays because zero-Y points are not removed.
            objects.RemoveLeftOrRightObjects(true, false, false);

            Assert.Equal(new[] { "cL1", "cR1", "cM1" }, objects.PwObjects.Select(o => o.Name));
        }

        /// <summary>
        /// The first flag removes points with negative nominal Y, the second those with positive Y
        /// and the third those with zero Y. A point used by a kept object stays: cM1 survives the
        /// zero flag while cR2 is kept, but goes with cR2 in the third row.
        /// </summary>
        [Theory]
        [InlineData(true, false, false, "cL1, cL2, cR1, cM1")]
        [InlineData(false, true, true, "cR1, cR2, cM1")]
        [InlineData(true, false, true, "cL1, cL2, cR1")]
        [InlineData(false, false, true, "cL1, cL2, cR1, cR2, cM1")]
        public void SidesAreRemovedByTheirFlagsButWhatAKeptObjectUsesStays(bool removeLeft, bool removeRight, bool removeZero, string kept)
        {
            Host.Start();
            var storage = Objects.Storage();
            storage.Cp("cL1", 250);
            storage.Cp("cL2", 120);
            storage.GetObject("cL1").RegisterSubObject(storage.Cp("cR1", -250));
            storage.Cp("cR2", -100).RegisterSubObject(storage.Cp("cM1", 0));

            storage.RemoveLeftOrRightObjects(removeLeft, removeRight, removeZero);

            Assert.Equal(kept, string.Join(", ", storage.PwObjects.Select(o => o.Name)));
        }
    }
}
