/*
 * Tests CD3DClass.CreateMirrorObject and CD3DClass.ProcessMirroredName. A mirrored copy negates Y
 * in positions and directions and swaps L and R in its own name and in the names it refers to,
 * while the source object stays unchanged. The last test runs every factory-made type through the
 * copy and checks that it returns an object of the same type.
 */
using System.Linq;
using SYBETRO.PW.CustomProperties;
using SYBETRO.PW.PWObjects;
using SYBETRO.Tools.Math;
using Xunit;

namespace SYBETRO.PW.Tests
{
    public class MirrorTests
    {
        [Fact]
        public void MirrorJobMirrorsAReadPointAndLeavesTheOriginal()
        {
            Host.Start("EDIT OBJECT CUSTOM_PROPERTIES NAME ALL ( { \"SYBETRO.OPR\" } )\n"
                       + "TREEVIEW COMPARISON_POINT NAME ALL ( { \"cL1\" } )\n"
                       + "TREEVIEW COMPARISON_POINT PROPERTIES TYPE ( \"Surface\", \"cL1\" )\n"
                       + "TREEVIEW COMPARISON_POINT PROPERTIES USE_OFFSET ( \"Off\", \"cL1\" )\n"
                       + "TREEVIEW NAME EXIST ( \"cL1\", 1 )\n"
                       + "TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( \"Surface Point Y\", 250, \"cL1\" )\n"
                       + "TREEVIEW COMPARISON_POINT PROPERTIES SURFACE_NORMAL ( 0, 1, 0, \"cL1\" )\n"
                       + "TREEVIEW OBJECT PROPERTIES CUSTOM ( \"SYBETRO.OPR\", \"BA;cL1;cR1\", \"cL1\" )\n");
            // The point is read from the host replies above, including its SYBETRO.OPR custom
            // property.
            var original = (IComparisonPoint)new CPWMeasure().RecoverObjects().GetObject("cL1");

            var mirrored = (IComparisonPoint)CD3DClass.CreateMirrorObject(original);

            // The copy gets the mirrored name, negated Y for both position and normal, and an OPR
            // string with its point names swapped. The original keeps all of these values.
            Assert.Equal(("cR1", -250.0, -1.0, "BA;cR1;cL1"), (mirrored.Name, mirrored.Position.Nominal.y,
                mirrored.Normal.Nominal.y, mirrored.GetCPVal(ObjectCustomProperties.OprString)));
            Assert.Equal(("cL1", 250.0, 1.0, "BA;cL1;cR1"), (original.Name, original.Position.Nominal.y,
                original.Normal.Nominal.y, original.GetCPVal(ObjectCustomProperties.OprString)));
        }

        /// <summary>
        /// L and R swap only at zero-based indexes 1 and 10 of the name. ignorePosition10 leaves
        /// index 10 alone, and evlelix swaps only index 3, leaving index 1 as it is. A name with
        /// neither letter at those places, such as cX1, is unchanged.
        /// </summary>
        [Theory]
        [InlineData("cL1", false, false, "cR1")]
        [InlineData("cR1", false, false, "cL1")]
        [InlineData("cX1", false, false, "cX1")]
        [InlineData("xL34567890R", false, false, "xR34567890L")]
        [InlineData("xL34567890R", true, false, "xR34567890R")]
        [InlineData("xL3L", false, true, "xL3R")]
        [InlineData("xL3R", false, true, "xL3L")]
        [InlineData("xL3X", false, true, "xL3X")]
        public void MirroredNameSwapsLAndRAtItsPositions(string name, bool ignorePosition10, bool evlelix, string expected)
        {
            CD3DClass.ProcessMirroredName(ref name, ignorePosition10, evlelix);
            Assert.Equal(expected, name);
        }

        [Fact]
        public void MirroredCylinderHasItsMidPointAndDirectionMirroredOnce()
        {
            Host.Start();
            var cylinder = Objects.Storage().GetOrCreateCylinder("cyL1");
            cylinder.MidPoint.Nominal = new Vec3D(1, 2, 3);
            cylinder.Direction.Nominal = new Vec3D(0, 0.6, 0.8);

            var mirrored = (ICylinder)CD3DClass.CreateMirrorObject(cylinder);

            // Y is negated exactly once: (1,2,3) becomes (1,-2,3) and (0,0.6,0.8) becomes
            // (0,-0.6,0.8), while the source direction is untouched.
            Assert.Equal(new Vec3D(1, -2, 3), mirrored.MidPoint.Nominal);
            Assert.Equal(new Vec3D(0, -0.6, 0.8), mirrored.Direction.Nominal);
            Assert.Equal(new Vec3D(0, 0.6, 0.8), cylinder.Direction.Nominal);
        }

        [Fact]
        public void MirroredRpsPointKeepsPosition10OfItsNameAndMirrorsItsBoundObject()
        {
            Host.Start();
            var storage = Objects.Storage();
            storage.Cp("cL1", 250);
            var rps = storage.GetOrCreateRpsFeaturePoint("RL34567890L", "cL1");
            rps.Point.Nominal = new Vec3D(1, 2, 3);

            var mirrored = (IRpsFeaturePoint)CD3DClass.CreateMirrorObject(rps);

            // Index 10 of the RPS name is kept, so RL34567890L becomes RR34567890L. Its bound
            // point cL1 is swapped to cR1, and the point's Y of 2 becomes -2.
            Assert.Equal(("RR34567890L", "cR1", -2.0), (mirrored.Name, mirrored.BoundObject.Name, mirrored.Point.Nominal.y));
        }

        [Fact]
        public void MirrorRenamesSubObjectsAndOprObjects()
        {
            Host.Start();
            var storage = Objects.Storage();
            var distance = (PwObjectBase)storage.GetOrCreateDistance("dL1");
            distance.RegisterSubObject(storage.Cp("cL1", 250));
            distance.OprObjects.Add(new PwObjectBase.Opr { Type = "PLANE", ObjName = "pR1" });

            var mirrored = (PwObjectBase)CD3DClass.CreateMirrorObject(distance);

            // Sub object cL1 becomes cR1 and OPR object pR1 becomes pL1, but only in the copy; the
            // source keeps its own lists.
            Assert.Equal(("dR1", "cR1", "pL1"), (mirrored.Name, mirrored.SubObjects.Single().Name, mirrored.OprObjects.Single().ObjName));
            Assert.Equal(("cL1", "pR1"), (distance.SubObjects.Single().Name, distance.OprObjects.Single().ObjName));
        }

        [Fact]
        public void EveryObjectTypeCanBeDeepCopied()
        {
            Host.Start();
            var storage = Objects.Storage();
            var f = storage.ObjectsFactory;
            var objects = new IPwObject[]
            {
                f.CreateCircle("a"), f.CreatePlane("b"), f.CreatePoint("c"), f.CreateLine("d"), f.CreateCylinder("e"),
                f.CreateSlot("f"), f.CreateRectangle("g"), f.CreateDistance("h"), f.CreatePolygon("i"), f.CreateEllipse("j"),
                f.CreateCone("k"), f.CreateSphere("l"), f.CreateComparisonPoint("m"), f.CreateTrimPoint("n"),
                f.CreateHemmedEdge("o"), f.CreateCrossSection("p"), f.CreateAngle("q"), f.CreateRpsFeaturePoint("r", "a"),
                f.CreateRpsSurfacePoint("s"), f.CreateFlushGap("t"), f.CreateNumericalCustomMeasurement("u"),
                f.CreateQualitativeCustomMeasurement("v")
            };

            // A null result and a copy of another type both count as failures, so the assertion
            // lists the type names of any objects that fail.
            Assert.Empty(objects.Where(o => CD3DClass.CreateMirrorObject(o)?.GetType() != o.GetType()).Select(o => o.GetType().Name));
        }
    }
}
