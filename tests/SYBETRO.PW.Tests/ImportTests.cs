/*
 * Tests the import path. A plan is put into the test host and read back as objects with their
 * custom properties. Optionally, the objects then get the OPR data a plan parser would add. Next,
 * the host is restarted with the project state, and CPWCreate builds the objects according to a
 * PwObjAction, a creation target and an inspection mode. The assertions check the commands the
 * host received: creation commands with their numbers, updates of existing objects, copies with
 * suffixed names, layers, and the order of dependent objects. InspectionMode and CreateLayers are
 * static settings that the tests change.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PwExample;
using SYBETRO.PW.CustomProperties;
using SYBETRO.PW.PWObjects;
using Xunit;

namespace SYBETRO.PW.Tests
{
    public class ImportTests
    {
        /// <summary>The host's installed object measurement scripts (none), asked for at every import.</summary>
        private const string Scripts = "MACRO_SCRIPT NAME ALL ( \"Object Measurement\", { } )\n";

        /// <summary>As the example: reads the plan's objects from the plan state (with their custom
        /// properties, and what else the plan parser hands over), then builds them in the project state.</summary>
        private static CD3DClass Import(string plan, string project, PwObjAction action,
            ECreationTarget target = ECreationTarget.CURRENT_PIECE, EInspectionMode mode = EInspectionMode.STANDARD, Action<CD3DClass> parser = null)
        {
            // The plan is read in its own host session. The second Host.Start replaces that
            // session, so objects carry over into the build only through the returned storage.
            Host.Start(plan);
            var objects = new CPWMeasure().RecoverObjects();
            // Custom properties are read for every object, so set and OPR values travel with the
            // objects into the build.
            foreach (var o in objects.PwObjects.OfType<PwObjectBase>())
                o.ReadCpValues(ObjectCp.Properties);
            // The parser part runs after the properties are read and before the project host
            // starts.
            parser?.Invoke(objects);
            Host.Start(Scripts + project);
            // The mode is set both on the static InspectionMode and in the BuildObjectsWithinPw
            // call. The static is never reset here, so it stays set after the test.
            CPolyWorksBase.InspectionMode = mode;
            new CPWCreate(objects).BuildObjectsWithinPw(new KeepDefaultActions(), action, mode, target);
            return objects;
        }

        /// <summary>State lines of a feature: its type, its nominal primitive and nominal dimensions ("X=1;Y=2").</summary>
        private static string Feature(string type, string name, string dims)
            => $"TREEVIEW FEATURE PROPERTIES TYPE ( \"{type}\", \"{name}\" )\nTREEVIEW NAME EXIST ( \"{name}_nom\", 1 )\n" + Dims(name, dims);

        /// <summary>State lines of a surface comparison point at xyz with normal ijk, relative to another one if given.</summary>
        private static string Cp(string name, string xyz, string ijk = "0, 0, 1", string relative = null)
        {
            // xyz must have three comma-separated parts; for "1, 2, 3" they are "1", " 2" and "
            // 3", and each part keeps its leading space inside the dimension lines.
            var p = xyz.Split(',');
            // A relative point gives USE_OFFSET "On" plus the RELATIVE line; without one,
            // USE_OFFSET is "Off" and no RELATIVE line is added.
            return $"TREEVIEW COMPARISON_POINT PROPERTIES TYPE ( \"Surface\", \"{name}\" )\nTREEVIEW NAME EXIST ( \"{name}\", 1 )\n"
                   + $"TREEVIEW COMPARISON_POINT PROPERTIES USE_OFFSET ( \"{(relative == null ? "Off" : "On")}\", \"{name}\" )\n"
                   + (relative == null ? "" : $"TREEVIEW COMPARISON_POINT PROPERTIES OFFSET RELATIVE ( \"{relative}\", \"{name}\" )\n")
                   + $"TREEVIEW COMPARISON_POINT PROPERTIES SURFACE_NORMAL ( {ijk}, \"{name}\" )\n"
                   + Dims(name, $"Surface Point X={p[0]};Surface Point Y={p[1]};Surface Point Z={p[2]}");
        }

        /// <summary>
        /// Each "Name=value" pair becomes one nominal dimension line, so "X=1;Y=2" gives a line for
        /// X with 1 and one for Y with 2. A pair without "=" throws when d[1] is read.
        /// </summary>
        private static string Dims(string name, string dims) => string.Concat(dims.Split(';').Select(d => d.Split('='))
            .Select(d => $"TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( \"{d[0]}\", {d[1]}, \"{name}\" )\n"));

        /// <summary>The lines sent that write (not the queries).</summary>
        private static System.Collections.Generic.List<string> Written()
            => Host.Sent.Where(l => !l.Contains(" GET ") && !l.StartsWith("TREEVIEW NAME EXIST")).ToList();

        /// <summary>
        /// Gives the state line for an object's SYBETRO.SET value, which the plan read picks up as
        /// a custom property.
        /// </summary>
        private static string Set(string name, string set)
            => $"TREEVIEW OBJECT PROPERTIES CUSTOM ( \"SYBETRO.SET\", \"{set}\", \"{name}\" )\n";

        /// <summary>The plan parser's part for an OPR sequence: the owner's OPR type and its points by OPR type.</summary>
        private static Action<CD3DClass> Opr(string owner, string type, params (string Type, string Name)[] points) => storage =>
        {
            // The owner must be in the storage as a PwObjectBase for this cast to succeed.
            var o = (PwObjectBase)storage.GetObject(owner);
            o.OprType = type;
            o.OprObjects.AddRange(points.Select(p => new PwObjectBase.Opr { Type = p.Type, ObjName = p.Name }));
        };

        /// <summary>
        /// Center (10, 20, 30), normal (0, 0, 1), diameter 8; the circle creation commands below
        /// carry the radius 4.
        /// </summary>
        private const string C1 = "X=10;Y=20;Z=30;I=0;J=0;K=1;Diameter=8";

        /// <summary>A plan with the circle c1 in the set "Holes".</summary>
        private static readonly string CircleC1 = "TREEVIEW FEATURE NAME ALL ( { \"c1\" } )\nEDIT OBJECT CUSTOM_PROPERTIES NAME ALL ( { \"SYBETRO.SET\" } )\n"
                                                  + Feature("Circle", "c1", C1) + Set("c1", "Holes");

        [Theory]
        [InlineData(ECreationTarget.CURRENT_PIECE)]
        [InlineData(ECreationTarget.NEW_PIECE)]
        public void CreateBuildsNewObjectsInTheTargetPiece(ECreationTarget target)
        {
            // The project state is empty, so the circle, the plane and the comparison point are
            // all new.
            Import("TREEVIEW FEATURE NAME ALL ( { \"c1\", \"pl1\" } )\n"
                   + Feature("Circle", "c1", C1)
                   + Feature("Plane", "pl1", "Centroid X=0;Centroid Y=0;Centroid Z=5;I=0;J=0;K=1")
                   + "TREEVIEW COMPARISON_POINT NAME ALL ( { \"cp1\" } )\n" + Cp("cp1", "1, 2, 3"),
                "", PwObjAction.Create, target);

            var sent = Host.Sent;
            var circle = sent.IndexOf("FEATURE PRIMITIVE CIRCLE CREATE ( 10, 20, 30, 0, 0, 1, 4, \"Nominal\", \"c1\" )");
            Assert.True(circle >= 0);
            Assert.Contains("FEATURE PRIMITIVE PLANE CREATE FROM_POINT_AND_NORMAL ( 0, 0, 5, 0, 0, 1, \"Nominal\", \"pl1\", , , 4 )", sent);
            // The comparison point command gives the point first, then the name, then the normal.
            Assert.Contains("MEASURE COMPARISON_POINT SURFACE CREATE NUMERICALLY ( 1, 2, 3, \"cp1\", 0, 0, 1 )", sent);
            var newPiece = sent.IndexOf("PIECE NEW ()");
            // PIECE NEW must be present, and must come before the circle, only for NEW_PIECE; with
            // CURRENT_PIECE it must be absent.
            Assert.Equal(target == ECreationTarget.NEW_PIECE, newPiece >= 0 && newPiece < circle);
        }

        /// <summary>
        /// Against an existing c1, Update rewrites the nominal center. UpdateWithoutNominal writes
        /// the set but no primitive. UpdateOnlyCustomProperties writes the set but no
        /// SYBETRO.VERSION. Skip and Create write no line that names c1.
        /// </summary>
        [Theory]
        [InlineData(PwObjAction.Update, "TREEVIEW PRIMITIVE CIRCLE PROPERTIES CENTER ( 10, 20, 30, \"c1_nom\" )", null)]
        [InlineData(PwObjAction.UpdateWithoutNominal, "TREEVIEW OBJECT PROPERTIES CUSTOM ( \"SYBETRO.SET\", \"Holes\", \"c1\" )", "TREEVIEW PRIMITIVE")]
        [InlineData(PwObjAction.UpdateOnlyCustomProperties, "TREEVIEW OBJECT PROPERTIES CUSTOM ( \"SYBETRO.SET\", \"Holes\", \"c1\" )", "SYBETRO.VERSION")]
        [InlineData(PwObjAction.Skip, null, "\"c1")]
        [InlineData(PwObjAction.Create, null, "\"c1")]
        public void ExistingObjectIsHandledByTheAction(PwObjAction action, string expected, string notExpected)
        {
            // The project already holds c1 and its nominal primitive c1_nom.
            Import(CircleC1, "TREEVIEW NAME EXIST ( \"c1\", 1 )\nTREEVIEW NAME EXIST ( \"c1_nom\", 1 )\n"
                             + "TREEVIEW PRIMITIVE CIRCLE PROPERTIES IN_SPACE_ORIENTATION ( \"Internal\", \"c1_nom\" )\n", action);

            var written = Written();
            // No action may create a second circle primitive for a name that already exists.
            Assert.DoesNotContain(written, l => l.StartsWith("FEATURE PRIMITIVE CIRCLE CREATE"));
            if (expected != null)
                Assert.Contains(expected, written);
            if (notExpected != null)
                Assert.DoesNotContain(written, l => l.Contains(notExpected));
        }

        [Fact]
        public void UpdateOnlyCustomPropertiesDoesNotCreateNewObjects()
        {
            Import(CircleC1, "", PwObjAction.UpdateOnlyCustomProperties);
            // With no c1 in the project, this action writes nothing that names c1, so it only ever
            // touches existing objects.
            Assert.DoesNotContain(Written(), l => l.Contains("\"c1\""));
        }

        [Theory]
        [InlineData(PwObjAction.Copy, "MEASURE COMPARISON_POINT SURFACE CREATE NUMERICALLY ( 1, 2, 4, \"cp1_1\", 0, 0, 1 )")]
        [InlineData(PwObjAction.Ask, null)]
        public void CopyAndAskCompareWithTheExistingObjects(PwObjAction action, string copy)
        {
            // cp1 moved, cp2 is new; the existing cp9 is not in the plan and lies elsewhere, so no
            // rename is proposed.
            Import("TREEVIEW COMPARISON_POINT NAME ALL ( { \"cp1\", \"cp2\" } )\n" + Cp("cp1", "1, 2, 4") + Cp("cp2", "5, 5, 5"),
                "TREEVIEW COMPARISON_POINT NAME ALL ( { \"cp1\", \"cp9\" } )\n" + Cp("cp1", "1, 2, 3") + Cp("cp9", "90, 90, 90"),
                action);

            // Only creation commands are counted. cp2 is always created; Copy also creates cp1_1
            // at the plan's new position with z 4, while Ask keeps the existing cp1 as it is.
            var created = Host.Sent.Where(l => l.StartsWith("MEASURE COMPARISON_POINT SURFACE CREATE")).ToList();
            Assert.Contains("MEASURE COMPARISON_POINT SURFACE CREATE NUMERICALLY ( 5, 5, 5, \"cp2\", 0, 0, 1 )", created);
            Assert.Equal(copy == null ? 1 : 2, created.Count);
            if (copy != null)
                Assert.Contains(copy, created);
            // Neither action moves the existing cp1 or deletes anything.
            Assert.DoesNotContain(Host.Sent, l => l.StartsWith("TREEVIEW COMPARISON_POINT SURFACE PROPERTIES POINT") || l.StartsWith("EDIT OBJECT DELETE"));
        }

        [Fact]
        public void AskThatFindsNoChangesTurnsTheHostsRefreshOnAgain()
        {
            // The "No changes needed." box is closed as soon as it shows.
            using (var closer = new Timer { Interval = 200 })
            {
                // The modal box runs its own message loop, so this Tick fires while the box is
                // open and closes every modal form, letting Import return.
                closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
                closer.Start();
                var cp1 = "TREEVIEW COMPARISON_POINT NAME ALL ( { \"cp1\" } )\n" + Cp("cp1", "1, 2, 3");
                // Plan and project hold the same cp1, so the comparison finds nothing to change.
                Import(cp1, cp1, PwObjAction.Ask);
            }

            var refresh = Host.Sent.Where(l => l.Contains(" REFRESH ")).ToList();
            // The last two refresh commands must turn the window refresh and then the tree view
            // refresh back on.
            Assert.Equal(new[] { "WINDOW REFRESH ( \"On\", \"On\", \"On\" )", "TREEVIEW REFRESH ( \"On\" )" }, refresh.Skip(refresh.Count - 2));
        }

        [Fact]
        public void AnObjectOfAnotherTypeWithTheSameNameIsCopied()
        {
            // The name c1 is taken in the project by a comparison point, so the imported circle is
            // created as c1_1 instead.
            Import(CircleC1, "TREEVIEW COMPARISON_POINT NAME ALL ( { \"c1\" } )\n" + Cp("c1", "10, 20, 30"), PwObjAction.Ask);
            Assert.Contains("FEATURE PRIMITIVE CIRCLE CREATE ( 10, 20, 30, 0, 0, 1, 4, \"Nominal\", \"c1_1\" )", Host.Sent);
        }

        /// <summary>
        /// For the hemmed edge, the edge point and edge vector go into a trim comparison point. For
        /// the flush and gap gauge, the position, normal and height vector lead the command; the
        /// plan gives none of the remaining values.
        /// </summary>
        [Theory]
        [InlineData("TREEVIEW COMPARISON_POINT NAME ALL ( { \"he1\" } )\nTREEVIEW COMPARISON_POINT PROPERTIES TYPE ( \"Hemmed edge\", \"he1\" )\n"
                    + "TREEVIEW NAME EXIST ( \"he1\", 1 )\nTREEVIEW COMPARISON_POINT PROPERTIES USE_OFFSET ( \"Off\", \"he1\" )\n"
                    + "TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( \"Edge Point X\", 1, \"he1\" )\n"
                    + "TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( \"Edge Point Y\", 2, \"he1\" )\n"
                    + "TREEVIEW OBJECT PROPERTIES DIMENSION NOMINAL ( \"Edge Point Z\", 3, \"he1\" )\n"
                    + "TREEVIEW COMPARISON_POINT TRIM PROPERTIES EDGE_VECTOR ( 1, 0, 0, \"he1\" )\n",
            "MEASURE COMPARISON_POINT TRIM CREATE NUMERICALLY ( 1, 2, 3, \"he1\", 1, 0, 0 )")]
        [InlineData("TREEVIEW GAUGE FLUSH_AND_GAP NAME ALL ( { \"fg1\" } )\n"
                    + "TREEVIEW GAUGE FLUSH_AND_GAP PROPERTIES POSITION ( 7, 8, 9, \"fg1\" )\n"
                    + "TREEVIEW GAUGE FLUSH_AND_GAP PROPERTIES NORMAL ( 0, 0, 1, \"fg1\" )\n"
                    + "TREEVIEW GAUGE FLUSH_AND_GAP PROPERTIES HEIGHT_VECTOR ( 0, 1, 0, \"fg1\" )\n",
            "MEASURE GAUGE FLUSH_AND_GAP CREATE ( 7, 8, 9, 0, 0, 1, \"fg1\", 0, 1, 0, 0, 0, \"Off\", 0, 0, 0, 0, 0, 0 )")]
        public void HemmedEdgesAndFlushGapGaugesAreCreated(string plan, string creation)
        {
            Import(plan, "", PwObjAction.Create);
            Assert.Contains(creation, Host.Sent);
        }

        [Fact]
        public void BkSequenceGetsACopyOfItsCutPointAsSecondPoint()
        {
            var objects = Import("EDIT OBJECT CUSTOM_PROPERTIES NAME ALL ( { \"SYBETRO.OPR\" } )\n"
                                 + "TREEVIEW COMPARISON_POINT NAME ALL ( { \"bk_pre\", \"bk_cut\", \"bk_form\" } )\n"
                                 + Cp("bk_pre", "1, 2, 3") + Cp("bk_cut", "4, 5, 6", "0, 1, 0") + Cp("bk_form", "7, 8, 9")
                                 + "TREEVIEW OBJECT PROPERTIES CUSTOM ( \"SYBETRO.OPR\", \"BK;bk_cut;bk_form;bk_pre\", \"bk_pre\" )\n",
                "", PwObjAction.Create, mode: EInspectionMode.PW,
                parser: Opr("bk_pre", "BK", ("VWG_CUT_PT", "bk_cut"), ("VWG_FORM_PT1", "bk_form"), ("VWG_PRE_PROBING_PT1", "bk_pre")));

            // The OPR string is rebuilt in a fixed order from the parser's entries, which were
            // given in another order: the pre-probing point, the cut-point copy bk_cut_01, the
            // form point, and then the cut point itself.
            Assert.Equal("BK;bk_pre;bk_cut_01;bk_form;bk_cut", objects.GetObject("bk_pre").GetCPVal(ObjectCustomProperties.OprString));
            // The copy is created at the cut point's position 4, 5, 6 and keeps its normal (0, 1,
            // 0).
            Assert.Contains("MEASURE COMPARISON_POINT SURFACE CREATE NUMERICALLY ( 4, 5, 6, \"bk_cut_01\", 0, 1, 0 )", Host.Sent);
        }

        [Fact]
        public void BaSequenceMissingAPointIsChainedWithoutItAndBuilt()
        {
            var objects = Import("EDIT OBJECT CUSTOM_PROPERTIES NAME ALL ( { \"SYBETRO.OPR\" } )\n"
                                 + "TREEVIEW COMPARISON_POINT NAME ALL ( { \"ba_pre\", \"ba_f1\", \"ba_f2\" } )\n"
                                 + Cp("ba_pre", "1, 2, 3") + Cp("ba_f1", "4, 5, 6") + Cp("ba_f2", "7, 8, 9")
                                 + "TREEVIEW OBJECT PROPERTIES CUSTOM ( \"SYBETRO.OPR\", \"BA;ba_pre;ba_f1;ba_f2\", \"ba_pre\" )\n",
                "", PwObjAction.Create, mode: EInspectionMode.PW,
                parser: Opr("ba_pre", "BA", ("VWG_FORM_PT2", "ba_f2"), ("VWG_FORM_PT1", "ba_f1"), ("VWG_PRE_PROBING_PT1", "ba_pre")));

            // The empty field between the semicolons after ba_pre marks the point missing from the
            // sequence, and the two form points follow it in order.
            Assert.Equal("BA;ba_pre;;ba_f1;ba_f2", objects.GetObject("ba_pre").GetCPVal(ObjectCustomProperties.OprString));
            // Each form point is made relative to the point before it in the chain: ba_f1 to
            // ba_pre, and ba_f2 to ba_f1.
            Assert.Equal("ba_pre, ba_f1", objects.GetObject("ba_f1").GetCPVal(ObjectCustomProperties.RelativeObject) + ", "
                                          + objects.GetObject("ba_f2").GetCPVal(ObjectCustomProperties.RelativeObject));
            Assert.Contains("MEASURE COMPARISON_POINT SURFACE CREATE NUMERICALLY ( 7, 8, 9, \"ba_f2\", 0, 0, 1 )", Host.Sent);
        }

        [Fact]
        public void ALineWithOneSourceObjectIsCreatedFromItsOrigin()
        {
            // The plan gives l1 only a direction and a length; with cp1 as its single source
            // object, the line is created from an origin and an orientation.
            Import("TREEVIEW FEATURE NAME ALL ( { \"l1\" } )\n" + Feature("Line", "l1", "I=0;J=0;K=1;Length=5")
                   + "TREEVIEW FEATURE PROPERTIES DEPENDENCY SOURCE_OBJECTS ( { \"cp1\" }, \"l1\" )\n"
                   + "TREEVIEW COMPARISON_POINT NAME ALL ( { \"cp1\" } )\n" + Cp("cp1", "1, 2, 3"), "", PwObjAction.Create);
            Assert.Contains(Host.Sent, l => l.StartsWith("FEATURE PRIMITIVE LINE CREATE FROM_ORIGIN_AND_ORIENTATION") && l.EndsWith("\"l1\" )"));
        }

        [Theory]
        [InlineData(EInspectionMode.PMP, true)]
        [InlineData(EInspectionMode.STANDARD, false)]
        public void InPmpModeAComparisonPointNamedBkExtractsTheHighestPoint(EInspectionMode mode, bool extracted)
        {
            // The highest-point extraction is sent for cpBK only in PMP mode; in STANDARD mode the
            // same point is created without it.
            Import("TREEVIEW COMPARISON_POINT NAME ALL ( { \"cpBK\" } )\n" + Cp("cpBK", "1, 2, 3"), "", PwObjAction.Create, mode: mode);
            Assert.Equal(extracted, Host.Sent.Contains("TREEVIEW COMPARISON_POINT SURFACE PROPERTIES EXTRACT MEASURED EXTRACTION_TYPE ( \"Highest Point\", \"cpBK\" )"));
        }

        [Fact]
        public void CreateLayersCreatesOneLayerPerSetNotYetListed()
        {
            // CreateLayers is static, so the finally block turns it off again even if the import
            // throws.
            CPolyWorksBase.CreateLayers = true;
            try
            {
                Import("TREEVIEW FEATURE NAME ALL ( { \"c1\", \"pl1\" } )\nEDIT OBJECT CUSTOM_PROPERTIES NAME ALL ( { \"SYBETRO.SET\" } )\n"
                       + Feature("Circle", "c1", C1) + Set("c1", "Holes")
                       + Feature("Plane", "pl1", "Centroid X=0;Centroid Y=0;Centroid Z=5;I=0;J=0;K=1") + Set("pl1", "Surfaces")
                       + "TREEVIEW COMPARISON_POINT NAME ALL ( { \"cp1\" } )\n" + Cp("cp1", "1, 2, 3") + Set("cp1", "Holes"),
                    "LAYER NAME ALL ( { \"Surfaces\" } )\n", PwObjAction.Create);
            }
            finally
            {
                CPolyWorksBase.CreateLayers = false;
            }

            // Surfaces is already listed in the project, so only Holes is created, and only once
            // even though two plan objects belong to it.
            Assert.Equal(new[] { "LAYER CREATE ( \"Holes\" )" }, Host.Sent.Where(l => l.StartsWith("LAYER CREATE")));
            // Objects are put on the layer of their set, whether that layer was just created or
            // already existed.
            Assert.Contains("TREEVIEW OBJECT PROPERTIES LAYER ( \"Holes\", { \"cp1\" } )", Host.Sent);
            Assert.Contains("TREEVIEW OBJECT PROPERTIES LAYER ( \"Surfaces\", { \"pl1\" } )", Host.Sent);
        }

        [Fact]
        public void ObjectsAreCreatedAfterTheObjectsTheyDependOn()
        {
            // cp2 is measured relative to cp1 and d1 is the distance from c1 to cp1; both are listed first.
            Import("TREEVIEW FEATURE NAME ALL ( { \"d1\", \"c1\" } )\n"
                   + "TREEVIEW FEATURE PROPERTIES TYPE ( \"Distance\", \"d1\" )\n"
                   + "TREEVIEW FEATURE DISTANCE PROPERTIES SOURCE_FEATURE FEATURE ( \"c1\", \"d1\" )\n"
                   + "TREEVIEW FEATURE DISTANCE PROPERTIES SOURCE_FEATURE REFERENCE_FEATURE ( \"cp1\", \"d1\" )\n"
                   + Feature("Circle", "c1", C1)
                   + "TREEVIEW COMPARISON_POINT NAME ALL ( { \"cp2\", \"cp1\" } )\n" + Cp("cp2", "4, 5, 6", relative: "cp1") + Cp("cp1", "1, 2, 3"),
                "", PwObjAction.Create);

            var sent = Host.Sent.ToList();
            // IndexOf gives -1 for a missing line, which fails InRange because the lower bound is
            // 0.
            int At(string line) => sent.IndexOf(line);
            // cp1 must be created before cp2, even though cp2 is listed first, because cp2 is
            // offset relative to cp1.
            Assert.InRange(At("MEASURE COMPARISON_POINT SURFACE CREATE NUMERICALLY ( 1, 2, 3, \"cp1\", 0, 0, 1 )"), 0,
                At("MEASURE COMPARISON_POINT SURFACE CREATE NUMERICALLY ( 4, 5, 6, \"cp2\", 0, 0, 1 )") - 1);
            Assert.Contains("TREEVIEW COMPARISON_POINT PROPERTIES OFFSET RELATIVE ( \"cp1\", { \"cp2\" } )", sent);
            // A comparison point is linked through a point made from it.
            Assert.InRange(At("FEATURE PRIMITIVE CIRCLE CREATE ( 10, 20, 30, 0, 0, 1, 4, \"Nominal\", \"c1\" )"), 0,
                At("FEATURE PRIMITIVE POINT FROM_COMPARISON_POINTS ( , , , \"cp1_PT\" )") - 1);
            // The distance must come after cp1_PT exists, and it refers to c1 and cp1_PT rather
            // than to cp1 itself.
            Assert.InRange(At("FEATURE DISTANCE CREATE ( \"c1\", \"cp1_PT\", \"d1\" )"), At("FEATURE PRIMITIVE POINT FROM_COMPARISON_POINTS ( , , , \"cp1_PT\" )") + 1, sent.Count);
        }
    }
}
