/*
 * Tests CD3DClass.PostParse and AddObject. It covers how OPR strings on comparison points are kept
 * or cleared per inspection mode, and how PMP mode adds an _SRF surface point after each point
 * named in an OPR string. It also covers how an RPS point's bound comparison point gets a _PT
 * object, and how objects sharing a name are dropped or renamed.
 */
using System.Linq;
using SYBETRO.PW.CustomProperties;
using SYBETRO.PW.PWObjects;
using SYBETRO.Tools.Math;
using Xunit;

namespace SYBETRO.PW.Tests
{
    public class PostParseTests
    {
        /// <summary>
        /// Joins object names in storage order, so every assertion built on it also checks
        /// insertion order.
        /// </summary>
        private static string Names(CD3DClass storage) => string.Join(", ", storage.PwObjects.Select(o => o.Name));

        [Fact]
        public void PostParseJobInPmpModeGivesOprPointsTheirSurfacePointNames()
        {
            Host.Start("EDIT OBJECT CUSTOM_PROPERTIES NAME ALL ( { \"SYBETRO.OPR\" } )\n"
                       + "TREEVIEW COMPARISON_POINT NAME ALL ( { \"cL1\", \"cL2\" } )\n"
                       + "TREEVIEW COMPARISON_POINT PROPERTIES TYPE ( \"Surface\", \"cL1\" )\n"
                       + "TREEVIEW COMPARISON_POINT PROPERTIES TYPE ( \"Surface\", \"cL2\" )\n"
                       + "TREEVIEW COMPARISON_POINT PROPERTIES USE_OFFSET ( \"Off\", \"cL1\" )\n"
                       + "TREEVIEW COMPARISON_POINT PROPERTIES USE_OFFSET ( \"Off\", \"cL2\" )\n"
                       + "TREEVIEW NAME EXIST ( \"cL2\", 1 )\n"
                       + "TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( \"Surface Point Y\", 120, \"cL2\" )\n"
                       + "TREEVIEW OBJECT PROPERTIES CUSTOM ( \"SYBETRO.OPR\", \"BA;cL2\", \"cL1\" )\n");
            var objects = new CPWMeasure().RecoverObjects();

            objects.PostParse(EInspectionMode.PMP);

            // cL2 is named in cL1's OPR string, so PMP mode adds cL2_SRF right after it. It also
            // stores that name in cL2's ConnectedSurfacePoint property, and cL2 keeps its Y of
            // 120.
            Assert.Equal("cL1, cL2, cL2_SRF", Names(objects));
            var point = (IPoint)objects.GetObject("cL2");
            Assert.Equal((120.0, "cL2_SRF"), (point.Position.Nominal.y, point.GetCPVal(ObjectCustomProperties.ConnectedSurfacePoint)));
        }

        /// <summary>
        /// BM is kept in PMP mode and cleared in EXTRACT mode. BK is kept in EXTRACT mode without
        /// adding a surface point, and TA is cleared in PMP mode.
        /// </summary>
        [Theory]
        [InlineData("BM", EInspectionMode.PMP, "BM;cR1", "cL1, cR1, cR1_SRF")]
        [InlineData("BM", EInspectionMode.EXTRACT, "", "cL1, cR1")]
        [InlineData("BK", EInspectionMode.EXTRACT, "BK;cR1", "cL1, cR1")]
        [InlineData("TA", EInspectionMode.PMP, "", "cL1, cR1")]
        public void OprMethodsAreAcceptedPerModeAndOthersCleared(string method, EInspectionMode mode, string opr, string names)
        {
            Host.Start();
            var storage = Objects.Storage();
            var cp = storage.Cp("cL1", 250, method + ";cR1");
            storage.Cp("cR1", -250);

            storage.PostParse(mode);

            Assert.Equal((opr, names), (cp.GetCPVal(ObjectCustomProperties.OprString), Names(storage)));
        }

        [Fact]
        public void PmpOprPointsAreInsertedBeforeTheirOwnSurfacePointsAfterOtherObjects()
        {
            Host.Start();
            var storage = Objects.Storage();
            storage.AddObject(storage.ObjectsFactory.CreateCircle("f1"));
            storage.Cp("cA", 250, "BA;cB;cC");
            storage.Cp("cB", -250);
            storage.Cp("cC", 100);

            storage.PostParse(EInspectionMode.PMP);

            // Each OPR point gets its _SRF object directly after it, while the other object f1
            // stays first.
            Assert.Equal("f1, cA, cB, cB_SRF, cC, cC_SRF", Names(storage));
        }

        [Fact]
        public void PostParseAddsTheMidPointOfAnRpsPointsBoundComparisonPoint()
        {
            Host.Start();
            var storage = Objects.Storage();
            var cp = storage.Cp("cL1", 250);
            var rps = storage.GetOrCreateRpsFeaturePoint("R1", "cL1");

            storage.PostParse();

            // R1's bound object becomes the new cL1_PT, added after R1, and cL1 is marked as used
            // in the alignment.
            Assert.Equal("cL1, R1, cL1_PT", Names(storage));
            Assert.Equal(("cL1_PT", true), (rps.BoundObject.Name, cp.UsedInAlign));
        }

        [Fact]
        public void AddObjectKeepsOneOfEqualDuplicatesAndRenamesDifferingOnes()
        {
            Host.Start();
            var storage = Objects.Storage();
            IPwObject Cp(double y)
            {
                var cp = storage.ObjectsFactory.CreateComparisonPoint("c1");
                cp.Position.Nominal = new Vec3D(0, y, 0);
                storage.AddObject(cp);
                return cp;
            }

            Cp(1);
            Cp(1);
            var second = Cp(2);
            var third = Cp(3);

            // A second equal c1 is dropped, while c1 objects with differing positions get the _2
            // and _3 suffixes in turn.
            Assert.Equal("c1, c1_2, c1_3", Names(storage));
            // AddObject renames the very object it was given.
            Assert.Equal(("c1_2", "c1_3"), (second.Name, third.Name));
        }
    }
}
