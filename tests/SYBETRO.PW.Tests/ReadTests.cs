/*
 * Tests CPWMeasure.RecoverObjects, which reads objects from the host replies given to Host.Start
 * into a CD3DClass storage. The tests check the type each reply maps to, and which groups the
 * ERecoverObjects flags and the name filter let through. They also check which objects are left
 * out and which values land in each object's nominal, measured and tolerance fields.
 */
using System.Collections.Generic;
using System.Linq;
using SYBETRO.PW.PWObjects;
using SYBETRO.Tools.Math;
using Xunit;

namespace SYBETRO.PW.Tests
{
    public class ReadTests
    {
        // The feature types the read knows, each feature named by its type.
        private static readonly string[] Features = { "Circle", "Plane", "Point", "Cylinder", "Slot", "Rectangle", "Sphere", "Cone", "Distance", "Polygon", "Ellipse", "Angle", "Line" };

        // One object of every type the read knows; "cn" is in both custom measurement lists.
        private static readonly string EveryType = "TREEVIEW FEATURE NAME ALL ( { \"" + string.Join("\", \"", Features) + "\" } )\n"
            + string.Concat(Features.Select(t => $"TREEVIEW FEATURE PROPERTIES TYPE ( \"{t}\", \"{t}\" )\n")) + @"
TREEVIEW COMPARISON_POINT NAME ALL ( { ""cs"", ""cb"", ""ch"" } )
TREEVIEW COMPARISON_POINT PROPERTIES TYPE ( ""Surface"", ""cs"" )
TREEVIEW COMPARISON_POINT PROPERTIES TYPE ( ""Boundary"", ""cb"" )
TREEVIEW COMPARISON_POINT PROPERTIES TYPE ( ""Hemmed edge"", ""ch"" )
TREEVIEW COMPARISON_POINT PROPERTIES USE_OFFSET ( ""Off"", ""cs"" )
TREEVIEW COMPARISON_POINT PROPERTIES USE_OFFSET ( ""Off"", ""cb"" )
TREEVIEW COMPARISON_POINT PROPERTIES USE_OFFSET ( ""Off"", ""ch"" )
TREEVIEW CROSS_SECTION NAME ALL ( { ""xs"" } )
TREEVIEW GAUGE FLUSH_AND_GAP NAME ALL ( { ""fg"" } )
TREEVIEW REFERENCE_TARGET NAME ALL ( { ""rf"", ""rs"" } )
TREEVIEW REFERENCE_TARGET POINT PROPERTIES TYPE ( ""Feature"", ""rf"" )
TREEVIEW REFERENCE_TARGET POINT PROPERTIES TYPE ( ""Surface"", ""rs"" )
TREEVIEW CUSTOM_MEASUREMENT NAME ALL ( { ""cn"", ""cq"" } )
TREEVIEW CUSTOM_MEASUREMENT NUMERICAL NAME ALL ( { ""cn"" } )
TREEVIEW CUSTOM_MEASUREMENT QUALITATIVE NAME ALL ( { ""cn"", ""cq"" } )
";

        /// <summary>
        /// Reads with the given flags and name filter, then maps each object's name to its type.
        /// ToDictionary throws on a repeated key, so reading the same name twice fails the test.
        /// </summary>
        private static Dictionary<string, EObject.TYPE> Read(ERecoverObjects flags = ERecoverObjects.ALL, ICollection<string> names = null)
            => new CPWMeasure().RecoverObjects(flags, names).PwObjects.ToDictionary(o => o.Name, o => o.GetPwType());

        [Fact]
        public void ReadGivesEveryObjectItsType()
        {
            Host.Start(EveryType);
            // Boundary points read as trim points and Hemmed edge points as hemmed edges. cn is in
            // both custom lists but reads as numerical.
            var expected = new[]
            {
                EObject.TYPE.CIRCLE, EObject.TYPE.PLANE, EObject.TYPE.POINT, EObject.TYPE.CYLINDER, EObject.TYPE.SLOT, EObject.TYPE.RECTANGLE,
                EObject.TYPE.SPHERE, EObject.TYPE.CONE, EObject.TYPE.DISTANCE, EObject.TYPE.POLYGON, EObject.TYPE.ELLIPSE, EObject.TYPE.ANGLE, EObject.TYPE.LINE,
            }.Select((t, i) => (Features[i], t)).Concat(new[]
            {
                ("cs", EObject.TYPE.COMPARISON_POINT), ("cb", EObject.TYPE.TRIM_POINT), ("ch", EObject.TYPE.HEMMED_EDGE),
                ("xs", EObject.TYPE.CROSS_SECTION), ("fg", EObject.TYPE.FLUSH_GAP), ("rf", EObject.TYPE.RPS_FEATURE_POINT), ("rs", EObject.TYPE.RPS_SURFACE_POINT),
                ("cn", EObject.TYPE.NUMERICAL_CUSTOM_MEASUREMENT), ("cq", EObject.TYPE.QUALITATIVE_CUSTOM_MEASUREMENT),
            });
            Assert.Equal(expected.ToDictionary(e => e.Item1, e => e.Item2), Read());
        }

        // The plan parser may hand the factory the options to create an object with.
        [Fact]
        public void TheFactoryInitializesAnObjectWithTheStorageOfTheOptionsGiven()
        {
            var storage = new CD3DClass();
            // The circle's StorageBox is the very storage passed in through the options.
            Assert.Same(storage, new PwObjectsFactory().CreateCircle("c1", new ObjectCreationOptions { Storage = storage }).StorageBox);
        }

        // Features are always read (FEATURES is 0), and so are custom measurements.
        [Theory]
        [InlineData(ERecoverObjects.COMPARISON_POINTS, "cs,cb,ch")]
        [InlineData(ERecoverObjects.CROSS_SECTIONS, "xs")]
        [InlineData(ERecoverObjects.FLUSH_GAP_OBJECTS, "fg")]
        public void FlagsChooseTheGroupsRead(ERecoverObjects flags, string group)
        {
            Host.Start(EveryType);
            var names = Read(flags).Keys;
            // The expected names are the features, the flagged group and both custom measurements.
            // Both sides are sorted, so read order is not checked here.
            Assert.Equal(Features.Concat(group.Split(',')).Concat(new[] { "cn", "cq" }).OrderBy(n => n), names.OrderBy(n => n));
        }

        // The name filter ignores case, and objects filtered out are not read.
        [Fact]
        public void OnlyTheNamedObjectsAreRead()
        {
            Host.Start(EveryType);
            // CIRCLE and Fg match Circle and fg despite the difference in case.
            Assert.Equal(new[] { "Circle", "fg" }, Read(ERecoverObjects.ALL, new[] { "CIRCLE", "Fg" }).Keys.OrderBy(n => n));
            // Control names are fetched for Circle, which passed the filter, but never for Plane,
            // which did not.
            Assert.Contains("MEASURE CONTROL NAME ALL GET ( names, \"Circle\" )", Host.Sent);
            Assert.DoesNotContain("MEASURE CONTROL NAME ALL GET ( names, \"Plane\" )", Host.Sent);
        }

        // Objects of types the read does not know or whose type the host does not give, custom
        // measurements in neither list and MODS cross sections ("crs...BH...") are left out.
        [Fact]
        public void UnknownTypesAreLeftOut()
        {
            Host.Start(@"
TREEVIEW FEATURE NAME ALL ( { ""ci"", ""to"", ""nt"" } )
TREEVIEW FEATURE PROPERTIES TYPE ( ""Circle"", ""ci"" )
TREEVIEW FEATURE PROPERTIES TYPE ( ""Torus"", ""to"" )
TREEVIEW COMPARISON_POINT NAME ALL ( { ""cx"" } )
TREEVIEW COMPARISON_POINT PROPERTIES TYPE ( ""Other"", ""cx"" )
TREEVIEW CROSS_SECTION NAME ALL ( { ""crsBH1"", ""xs"" } )
TREEVIEW REFERENCE_TARGET NAME ALL ( { ""rx"" } )
TREEVIEW REFERENCE_TARGET POINT PROPERTIES TYPE ( ""Other"", ""rx"" )
TREEVIEW CUSTOM_MEASUREMENT NAME ALL ( { ""cu"" } )
TREEVIEW CUSTOM_MEASUREMENT NUMERICAL NAME ALL ( { } )
TREEVIEW CUSTOM_MEASUREMENT QUALITATIVE NAME ALL ( { } )
");
            // to has an unknown type and nt has no type line. cx and rx have the type Other, cu is
            // in neither custom list, and crsBH1 is dropped as a MODS cross section, so only ci
            // and xs remain.
            Assert.Equal(new[] { "ci", "xs" }, Read().Keys);
        }

        /// <summary>
        /// Host replies for one object of each of several kinds, carrying nominal, measured,
        /// tolerance, source feature, gauge, target and custom values for the value test below.
        /// </summary>
        private const string Values = @"
TREEVIEW FEATURE NAME ALL ( { ""c1"", ""pl1"", ""d1"", ""a1"" } )
TREEVIEW FEATURE PROPERTIES TYPE ( ""Circle"", ""c1"" )
TREEVIEW FEATURE PROPERTIES TYPE ( ""Plane"", ""pl1"" )
TREEVIEW FEATURE PROPERTIES TYPE ( ""Distance"", ""d1"" )
TREEVIEW FEATURE PROPERTIES TYPE ( ""Angle"", ""a1"" )
TREEVIEW NAME EXIST ( ""c1_nom"", 1 )
TREEVIEW NAME EXIST ( ""d1_nom"", 1 )
TREEVIEW NAME EXIST ( ""a1_nom"", 1 )
TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( ""X"", 10, ""c1"" )
TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( ""Y"", 20, ""c1"" )
TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( ""Z"", 30, ""c1"" )
TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( ""Diameter"", 8, ""c1"" )
TREEVIEW OBJECT PROPERTIES DIMENSION MEASURED ( ""Diameter"", 8.02, ""c1"" )
MEASURE CONTROL NAME ALL ( { ""Diameter"" }, ""c1"" )
MEASURE CONTROL TOLERANCE_ZONE LIMITS ( ""Diameter"", 0.1, , , -0.05, ""c1"" )
TREEVIEW FEATURE DISTANCE PROPERTIES SOURCE_FEATURE FEATURE ( ""c1"", ""d1"" )
TREEVIEW FEATURE DISTANCE PROPERTIES SOURCE_FEATURE REFERENCE_FEATURE ( ""pl1"", ""d1"" )
TREEVIEW OBJECT PROPERTIES DIMENSION MEASURED ( ""3D Distance"", 25.1, ""d1"" )
TREEVIEW FEATURE ANGLE PROPERTIES SOURCE_FEATURE FEATURE ( ""pl1"", ""a1"" )
TREEVIEW FEATURE ANGLE PROPERTIES SOURCE_FEATURE REFERENCE_FEATURE ( ""c1"", ""a1"" )
TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( ""3D Angle 1"", 90, ""a1"" )
TREEVIEW COMPARISON_POINT NAME ALL ( { ""he1"" } )
TREEVIEW COMPARISON_POINT PROPERTIES TYPE ( ""Hemmed edge"", ""he1"" )
TREEVIEW COMPARISON_POINT PROPERTIES USE_OFFSET ( ""Off"", ""he1"" )
TREEVIEW NAME EXIST ( ""he1"", 1 )
TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( ""Edge Point X"", 4, ""he1"" )
TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( ""Edge Point Y"", 5, ""he1"" )
TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( ""Edge Point Z"", 6, ""he1"" )
TREEVIEW COMPARISON_POINT TRIM PROPERTIES EDGE_VECTOR ( 1, 0, 0, ""he1"" )
TREEVIEW GAUGE FLUSH_AND_GAP NAME ALL ( { ""fg1"" } )
TREEVIEW OBJECT PROPERTIES MEASURED ( ""On"", ""fg1"" )
TREEVIEW OBJECT PROPERTIES DIMENSION MEASURED ( ""Flush"", 0.3, ""fg1"" )
TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( ""Gap"", 4, ""fg1"" )
TREEVIEW GAUGE FLUSH_AND_GAP PROPERTIES TYPE ( ""Flush and Gap"", ""fg1"" )
TREEVIEW GAUGE FLUSH_AND_GAP PROPERTIES CROSS_SECTION ( ""xs1"", ""fg1"" )
TREEVIEW GAUGE FLUSH_AND_GAP PROPERTIES WIDTH ( 2, ""fg1"" )
TREEVIEW GAUGE FLUSH_AND_GAP PROPERTIES HEIGHT ( 3, ""fg1"" )
TREEVIEW GAUGE FLUSH_AND_GAP PROPERTIES POSITION ( 100, 200, 300, ""fg1"" )
TREEVIEW GAUGE FLUSH_AND_GAP PROPERTIES NORMAL ( 1, 0, 0, ""fg1"" )
TREEVIEW GAUGE FLUSH_AND_GAP PROPERTIES HEIGHT_VECTOR ( 0, 1, 0, ""fg1"" )
TREEVIEW REFERENCE_TARGET NAME ALL ( { ""rs1"" } )
TREEVIEW REFERENCE_TARGET POINT PROPERTIES TYPE ( ""Surface"", ""rs1"" )
TREEVIEW REFERENCE_TARGET POINT PROPERTIES POINT ( 10, 5, 2, ""rs1"" )
TREEVIEW REFERENCE_TARGET POINT SURFACE PROPERTIES ALIGNMENT_DIRECTION ( ""+Y"", ""rs1"" )
TREEVIEW REFERENCE_TARGET PROPERTIES DISTANCE_ALONG_XYZ ( 0.5, ""rs1"" )
TREEVIEW REFERENCE_TARGET PROPERTIES WEIGHT ( 0, ""rs1"" )
TREEVIEW CUSTOM_MEASUREMENT NAME ALL ( { ""cn1"" } )
TREEVIEW CUSTOM_MEASUREMENT NUMERICAL NAME ALL ( { ""cn1"" } )
TREEVIEW CUSTOM_MEASUREMENT NAME SELECTED ( { ""cn1"" } )
TREEVIEW OBJECT PROPERTIES DIMENSION MEASURED ( ""Custom"", 7.5, ""cn1"" )
TREEVIEW CUSTOM_MEASUREMENT PROPERTIES POSITION ( 1, 2, 3, ""cn1"" )
";

        [Fact]
        public void ReadObjectsHoldTheHostsValues()
        {
            Host.Start(Values);
            // Reads all groups with no name filter, the same as the Read helper's defaults.
            var read = new CPWMeasure().RecoverObjects(ERecoverObjects.ALL, null);
            T Get<T>(string name) => (T)read.GetObject(name);

            var circle = Get<ICircle>("c1");
            Assert.Equal(new Vec3D(10, 20, 30), circle.Position.Nominal);
            // The tolerance comes from the LIMITS line: its first value, 0.1, is the upper limit
            // and its last, -0.05, the lower, with empty fields between them.
            Assert.Equal((8, 8.02, -0.05, 0.1), (circle.Diameter.Nominal, circle.Diameter.Measured, circle.Diameter.Tolerance.Lower, circle.Diameter.Tolerance.Upper));

            var distance = Get<PwDistance>("d1");
            // The source feature lines give the feature and reference names. For d1, c1 is the
            // feature and pl1 the reference; a1 has them the other way round.
            Assert.Equal(("c1", "pl1", 25.1), (distance.FeatureName, distance.ReferenceFeatureName, distance.Distance3D.Measured));
            var angle = Get<PwAngle>("a1");
            Assert.Equal(("pl1", "c1", 90d), (angle.FeatureName, angle.ReferenceFeatureName, angle.Angle3D.Nominal));

            var edge = Get<IHemmedEdge>("he1");
            // The hemmed edge takes its position from the Edge Point X, Y and Z values and its
            // direction from the EDGE_VECTOR line.
            Assert.Equal(new Vec3D(4, 5, 6), edge.Position.Nominal);
            Assert.Equal(new Vec3D(1, 0, 0), edge.EdgeDirection.Nominal);

            var gauge = Get<IFlushGap>("fg1");
            // Flush is given only as measured and Gap only as nominal, and each lands in just that
            // field.
            Assert.Equal((0.3, 4d), (gauge.Flush.Measured, gauge.Gap.Nominal));
            Assert.Equal(("Flush and Gap", "xs1", 2d, 3d), (gauge.FlushGapType.Nominal, gauge.CrossSectionName.Nominal, gauge.Width.Nominal, gauge.Height.Nominal));
            // WidthDir has no reply line of its own. Its expected (0,0,-1) equals the height
            // vector crossed with the normal, (0,1,0) × (1,0,0).
            Assert.Equal(new[] { new Vec3D(100, 200, 300), new Vec3D(1, 0, 0), new Vec3D(0, 1, 0), new Vec3D(0, 0, -1) },
                new[] { gauge.Position.Nominal, gauge.Normal.Nominal, gauge.HeightDir.Nominal, gauge.WidthDir.Nominal });

            // The measured point of a surface target is its point moved along its alignment axis.
            var target = Get<PwRpsSurfacePoint>("rs1");
            // The +Y alignment direction and the distance of 0.5 move the point (10,5,2) to
            // (10,5.5,2).
            Assert.Equal(new Vec3D(10, 5.5, 2), target.Point.Measured);
            // The target's only weight line gives 0, and the target is then not used for
            // alignment.
            Assert.False(target.UseForAlignment);

            var custom = Get<INumericalCustomMeasurement>("cn1");
            // cn1 reads its measured value from the Custom dimension and its nominal position from
            // the POSITION line.
            Assert.Equal(7.5, custom.CustomValue.Measured);
            Assert.Equal(new Vec3D(1, 2, 3), custom.Position.Nominal);
        }
    }
}
