/*
 * Stores global settings for an extension of a measurement host application and drives that
 * application through MsclEngine macro commands. Static feature switches, tolerances and option
 * fields configure behaviour for the whole process. Query helpers append command objects to a
 * Command, call Execute, and only then read the values the out parameters received. The selection
 * methods build whole macro scripts as text and send them through Custom(...).Execute(). Most
 * scripts save the treeview selection and the element marking mode first and restore both at the
 * end. ComparePwObject compares two objects property by property within the tolerances. Only
 * InitializePWExtensions sets nomExtPW and measExtPW, so it must run before code reads them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using SYBETRO.PW.PWObjects;
using SYBETRO.PW.PWObjects.Attributes.Compare;
using SYBETRO.Tools;
using SYBETRO.Tools.LoggingSystem;
using Microsoft.Win32;

using MsclEngine;
using static MsclEngine.Command;
using SYBETRO.Tools.ObjectCompare;
using Application = System.Windows.Forms.Application;
using System.Windows.Forms;

namespace SYBETRO.PW
{
    using ObjectType = String;
    using Name = String;

    /// <summary>
    /// ClassInterfaceType.None makes the runtime generate no class interface, so COM clients reach
    /// this type only through interfaces it implements.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class CPolyWorksBase
    {
        #region Features

        /// <summary>
        /// Each switch is built with false as its first argument and a name taken from resources.
        /// The prefix properties below test RalsaroPlugin directly in a conditional, so a
        /// FeatureSwitch can be used as a bool.
        /// </summary>
        public static FeatureSwitch UseIxvivanFlushAndGap = new FeatureSwitch(false,
            Properties.Resources.FeatureIxvivanFG);

        public static FeatureSwitch UseIxvivanIpp = new FeatureSwitch(false,
            Properties.Resources.FeatureIxvivanIpp);

        public static FeatureSwitch UseValviviaPmpAutomation = new FeatureSwitch(false,
            Properties.Resources.FeatureValviviaPmp);

        public static FeatureSwitch EnableVwMeasureMethods = new FeatureSwitch(false,
            Properties.Resources.FeatureVwMeasureMethods);

        public static FeatureSwitch EnablePiWeb = new FeatureSwitch(false,
            Properties.Resources.FeaturePiWeb);

        public static FeatureSwitch RalsaroPlugin = new FeatureSwitch(false,
            Properties.Resources.FeatureRalsaro);

        /// <summary>
        /// These two switches use literal names instead of resource strings.
        /// </summary>
        public static FeatureSwitch EnableJt = new FeatureSwitch(false, "JT");

        public static FeatureSwitch EnableRegTestMode = new FeatureSwitch(false, "RegTestMode");

        #endregion

        public static bool CreateLayers { get; set; }
        /// <summary>
        /// Export scopes; ObjectsExportType below starts at ALL.
        /// </summary>
        public enum EExportType
        {
            ALL,
            SELECTED_ONLY,
            IMPORTED_ONLY
        }

        public static EExportType ObjectsExportType = EExportType.ALL;
        public static bool CreateMirroredObjects = false;
        public static bool LinkSrfPtToReference = false;
        public static bool NoAdditionalPlanesImport = false;

        /// <summary>
        /// In ComparePwObject, EqualityToleranceXyz is passed to every positional, scalar,
        /// dimension and tolerance comparer, while EqualityToleranceIjk goes only to the
        /// normal-vector comparer.
        /// </summary>
        public static double EqualityToleranceIjk = 0.001;
        public static double EqualityToleranceXyz = 0.001;

        public static bool ImportMeasured = false;

        public static bool ShowModelessDialogs = true;

        /// <summary>
        /// Used for the error messages of the name and type queries and for the debug message of
        /// the window lookup.
        /// </summary>
        private static readonly DLog.Logger Log = DLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Only ResolvePolyWorksMainWindow assigns this handle, so it stays null until a foreground
        /// window with a matching title has been captured.
        /// </summary>
        private static IWin32Window _polyWorksMainWindow;
        /// <summary>
        /// Meant as an owner for dialogs. It can be null for two reasons: no window has been
        /// resolved yet, or a Windows Forms form is already open.
        /// </summary>
        public static IWin32Window MainWindow
        {
            get
            {
                if (Application.OpenForms.Count > 0)
                {
                    // if some c# based (modeless) dialog is open, 
                    // usage of the main window as a owner, 
                    // lets the c# based form remain behind the MainWindow, if PW comes to front.
                    // We prevent that behaviour by not using an owner, and specifiying the TopMost
                    // property of the Dialogs
                    return null;
                }
                return _polyWorksMainWindow;
            }
        }

        /// <summary>
        /// The trailing space lets callers append a command name directly. Which text is used
        /// depends on RalsaroPlugin at the moment of the call, not when the class starts up.
        /// </summary>
        public static string CmdNamePrefix
        {
            get { return RalsaroPlugin ? "RALSARO " : "SYBETRO "; }
        }

        public static string CmdNamePrefixMcr
        {
            get { return RalsaroPlugin ? "RALSARO " : "SYBETRO MCR "; }
        }

        /// <summary>
        /// The escaped backslash at the end yields one backslash, which separates the menu prefix
        /// from the item path appended after it.
        /// </summary>
        public static string CmdMenuPrefix
        {
            get { return RalsaroPlugin ? "Ralsaro\\" : "SYBETRO++\\"; }
        }

        /// <summary>
        /// Public static fields with no initializer, so they are null until something outside this
        /// class assigns them.
        /// </summary>
        public static IVersionGetter VersionGetter;
        public static IPathGetter PathGetter;

        /// <summary>
        /// Shared settings; as static fields they start at 0, false or null (PlaneSize) until
        /// assigned.
        /// </summary>
        public static double RpsPlaneRadius;
        public static double FGHeight;
        public static double FGWidth;
        public static bool UseFGAngle;
        public static double FGAngle;
        public static double FGTrs3DDev;
        public static double FGTrsMaxStdDev;
        public static double FGTrsCsMax;
        public static double FGTrsCsMin;
        public static double FGBestFitDist;
        public static string PieceName;
        public static double? PlaneSize;
        public static EInspectionMode InspectionMode;

        /// <summary>
        /// The factory runs the radius query and returns 0 when the command reports failure or
        /// gives back no value. A 0 therefore also stands for a failed or empty query.
        /// </summary>
        public static readonly ResettableLazy<double> ComparisonPointRadius = new ResettableLazy<double>(
            () =>
            {
                MDbl radius;
                // Execute returns whether the command succeeded, and radius is read only after it
                // has run.
                bool cmdOk = MeasureComparison_PointOptionsRadiusGet(out radius).Execute();
                if (cmdOk)
                {
                    // radius.Value is nullable, so the inner .Value is taken only when the query
                    // produced a number.
                    if (radius.Value != null) return radius.Value.Value;
                }
                return 0;
            });


        #region Constructor / Initialize

        /// <summary>
        /// Finds out which suffixes the application appends to primitive names. It creates a
        /// nominal and a measured point primitive on a temporary feature "dummy", reads the name of
        /// each primitive, and keeps whatever follows "dummy". For example, a primitive named
        /// "dummyXYZ" would set the suffix to "XYZ". The temporary object is deleted and the
        /// earlier selection restored within the same command.
        /// </summary>
        public void InitializePWExtensions()
        {
            // Screen and treeview refresh are turned off while the temporary object exists and
            // turned back on after the command has executed.
            RefreshEnable(false);

            Command cmd = new Command();
            // Echo is switched off for the batch and switched back on as its last step.
            cmd.Append(MacroCommandEcho("Off"));
            // The push saves the user's treeview selection; the pop near the end restores it after
            // "dummy" has been deleted.
            cmd.Append(TreeviewObjectSelectPush());
            cmd.Append(TreeviewObjectSelectNone());

            // Both calls create a point at the origin under the same name, which gives "dummy" one
            // nominal and one measured primitive.
            cmd.Append(FeaturePrimitivePointCreate(0, 0, 0, "Nominal", "dummy"));
            cmd.Append(FeaturePrimitivePointCreate(0, 0, 0, "Measured", "dummy"));
            // Select the feature again before each primitive selection, because the primitive step
            // and the NONE step in between change what is selected.
            cmd.Append(TreeviewObjectSelect(new List<string> { "dummy" }));
            cmd.Append(TreeviewPrimitiveSelectFrom_Selected_FeaturesNominal());
            MString nomExt;
            // nomExt only receives its value when cmd.Execute runs, so it is read after that call
            // and not here.
            cmd.Append(TreeviewObjectPropertiesNameGet(out nomExt));
            cmd.Append(TreeviewObjectSelectNone());
            cmd.Append(TreeviewObjectSelect(new List<string> { "dummy" }));
            cmd.Append(TreeviewPrimitiveSelectFrom_Selected_FeaturesMeasured());
            MString measExt;
            cmd.Append(TreeviewObjectPropertiesNameGet(out measExt));
            // Deleting by name before the pop means the restored selection cannot contain the
            // temporary object.
            cmd.Append(EditObjectDelete("dummy"));
            cmd.Append(TreeviewObjectSelectPop());
            cmd.Append(WindowRefreshNow());
            cmd.Append(MacroCommandEcho("On"));

            cmd.Execute();

            RefreshEnable(true);

            // The suffix is taken only when the returned name is longer than "dummy". Otherwise
            // the field keeps its previous value, which is null on the first call. Remove(0, 5)
            // cuts off the first five characters, the length of "dummy".
            if (nomExt.Value.Length > ("dummy").Length)
            {
                nomExtPW = nomExt.Value.Remove(0, ("dummy").Length);
            }

            if (measExt.Value.Length > ("dummy").Length)
            {
                measExtPW = measExt.Value.Remove(0, ("dummy").Length);
            }
        }

        /// <summary>
        /// Static, although an instance method sets them, so every instance and static caller
        /// shares the last detected suffixes.
        /// </summary>
        public static string nomExtPW;
        public static string measExtPW;

        #endregion

        #region Queries

        #region All objects
        /// <summary>
        /// Script fragments. Each ends in CRLF and has no braces, so AppendFormat adds it unchanged
        /// as a complete line.
        /// </summary>
        protected const string qt = "\"";
        protected const string trvObjSelNone = "TREEVIEW OBJECT SELECT NONE\r\n";
        protected const string trvObjSelPush = "TREEVIEW OBJECT SELECT PUSH\r\n";
        protected const string trvObjSelPop = "TREEVIEW OBJECT SELECT POP\r\n";
        protected const string trvCountGet = "TREEVIEW {0} COUNT GET ({1})\r\n";
        protected const string edtObjUse = "EDIT OBJECT USE ()\r\n";
        protected const string endwhil = "ENDWHILE\r\n";
        protected const string endif = "ENDIF\r\n";

        /// <summary>
        /// One command sets all three window refresh arguments and the treeview refresh to the same
        /// On/Off value.
        /// </summary>
        public static void RefreshEnable(bool enable)
        {
            var onOff = enable ? "On" : "Off";
            WindowRefresh(onOff, onOff, onOff)
                .Append(TreeviewRefresh(onOff))
                .Execute();
        }

        /// <summary>
        /// Reads the custom property "SYBETRO.OPR" of the named feature and splits it on ';'. An
        /// empty or missing value returns null, not an empty array. Empty entries are kept, so
        /// "a;b;" gives "a", "b" and "".
        /// </summary>
        protected string[] ReadOprFromCustomProperty(string featureName)
        {
            MString oprStr;
            new Command()
                .Append(TreeviewObjectPropertiesCustomGet("SYBETRO.OPR", out oprStr, featureName))
                .Execute();
            if (!string.IsNullOrEmpty(oprStr.Value))
            {
                return oprStr.Value.Split(';');
            }
            return null;
        }

        #endregion

        #region Queries all objects

        /// <summary>
        /// These signatures match the out-parameter command factories, so method groups such as
        /// TreeviewCross_SectionNameAllGet can be passed without a wrapper.
        /// </summary>
        private delegate Command GetObjectNamesDelegate(out MStringList objs);
        private delegate Command GetObjectTypeDelegate(out MString resType, string name);

        /// <summary>
        /// Runs a single name query and never returns null. A null handler is logged and yields an
        /// empty list, and so does a result that fails IsValueProper.
        /// </summary>
        private static List<String> GetObjectNames(GetObjectNamesDelegate getNameHandler)
        {
            if (getNameHandler == null)
            {
                Log.Error("GetObjectNamesDelegate is null!", "GetObjectNames");
                return new List<string>();
            }

            var cmd = new Command();
            MStringList names;

            // The handler fills names with an out value that is populated during Execute, so it is
            // inspected only after the next line.
            cmd.Append(getNameHandler(out names));
            cmd.Execute();

            return names.IsValueProper() ? names.Value : new List<string>();
        }

        /// <summary>
        /// Adapts TreeviewFeatureNameAllGet to GetObjectNamesDelegate.
        /// </summary>
        private static Command GetAllFeaturesNamesWrapper(out MStringList names)
        {
            return TreeviewFeatureNameAllGet(out names);
        }

        /// <summary>
        /// Clears the selection, selects the unmeasured features and reads the names of the
        /// selected ones. After execution the treeview selection is left on those features, because
        /// there is no push/pop. The three wrappers below follow the same pattern for
        /// cross-sections, comparison points and custom measurements.
        /// </summary>
        private static Command GetNonMeasuredFeaturesNamesWrapper(out MStringList names)
        {
            var cmd = new Command();
            cmd.Append(TreeviewObjectSelectNone());
            cmd.Append(TreeviewFeatureSelectUnmeasured());
            cmd.Append(TreeviewFeatureNameSelectedGet(out names));
            return cmd;
        }

        private static Command GetNonMeasuredCrossSectionsNamesWrapper(out MStringList names)
        {
            var cmd = new Command();
            cmd.Append(TreeviewObjectSelectNone());
            cmd.Append(TreeviewCross_SectionSelectUnmeasured());
            cmd.Append(TreeviewCross_SectionNameSelectedGet(out names));
            return cmd;
        }

        private static Command GetNonMeasuredComparisionPointsNamesWrapper(out MStringList names)
        {
            var cmd = new Command();
            cmd.Append(TreeviewObjectSelectNone());
            cmd.Append(TreeviewComparison_PointSelectUnmeasured());
            cmd.Append(TreeviewComparison_PointNameSelectedGet(out names));
            return cmd;
        }

        private static Command GetNonMeasuredCustomMeasurementNamesWrapper(out MStringList names)
        {
            var cmd = new Command();
            cmd.Append(TreeviewObjectSelectNone());
            cmd.Append(TreeviewCustom_MeasurementSelectUnmeasured());
            cmd.Append(TreeviewCustom_MeasurementNameSelectedGet(out names));
            return cmd;
        }

        /// <summary>
        /// With onlyNotMeasured the query changes the treeview selection as a side effect; the
        /// full-list query does not.
        /// </summary>
        public static List<String> GetFeaturesNames(bool onlyNotMeasured = false)
        {
            return onlyNotMeasured
                ? GetObjectNames(GetNonMeasuredFeaturesNamesWrapper)
                : GetObjectNames(GetAllFeaturesNamesWrapper);
        }

        public static List<String> GetCrossSectionsNames(bool onlyNotMeasured = false)
        {
            return onlyNotMeasured
                ? GetObjectNames(GetNonMeasuredCrossSectionsNamesWrapper)
                : GetObjectNames(TreeviewCross_SectionNameAllGet);
        }

        public static List<string> GetAllRpsPointsNames()
        {
            return GetObjectNames(TreeviewReference_TargetNameAllGet);
        }

        public static List<string> GetComparisonPointNames(bool onlyNotMeasured = false)
        {
            return onlyNotMeasured
                ? GetObjectNames(GetNonMeasuredComparisionPointsNamesWrapper)
                : GetObjectNames(TreeviewComparison_PointNameAllGet);
        }

        public static List<string> GetCustomMeasurementNames(bool onlyNotMeasured = false)
        {
            return onlyNotMeasured
                ? GetObjectNames(GetNonMeasuredCustomMeasurementNamesWrapper)
                : GetObjectNames(TreeviewCustom_MeasurementNameAllGet);
        }

        public static List<String> GetAllFlusGapNames()
        {
            return GetObjectNames(TreeviewGaugeFlush_And_GapNameAllGet);
        }

        /// <summary>
        /// Builds one command with one type query per name and executes it once. The result has the
        /// same order and length as names. A slot whose MString never raises EventValueChanged
        /// stays null. A null names list throws at names.Count, after the handler check.
        /// </summary>
        private static List<ObjectType> GetAllObjectTypes(List<Name> names, GetObjectTypeDelegate getTypeHandler)
        {
            if (getTypeHandler == null)
            {
                Log.Error("GetObjectTypeDelegate is null!", "GetAllObjectTypes");
                return new List<string>();
            }

            var cmd = new Command();
            var obj_types = new ObjectType[names.Count];

            int i = 0;
            MString type;
            foreach (Name name in names)
            {
                cmd.Append(getTypeHandler(out type, name));
                // A separate copy per iteration, because the lambda would otherwise capture i,
                // which has already moved on when the events fire during Execute. With names
                // ["a","b"] the two handlers write to slots 0 and 1.
                var idx = i;
                // Values arrive through this event while the command runs, which is why no out
                // value is read after the loop.
                type.EventValueChanged += (valChangedArgs) => { obj_types[idx] = valChangedArgs.NewValue; };
                ++i;
            }
            cmd.Execute();
            return obj_types.ToList<ObjectType>();
        }

        protected static List<ObjectType> GetAllFeatureTypes(List<String> names)
        {
            return GetAllObjectTypes(names, TreeviewFeaturePropertiesTypeGet);
        }

        protected static List<ObjectType> GetAllRpsTypes(List<String> names)
        {
            return GetAllObjectTypes(names, TreeviewReference_TargetPointPropertiesTypeGet);
        }

        protected static List<ObjectType> GetAllComparisonPointTypes(List<String> names)
        {
            return GetAllObjectTypes(names, TreeviewComparison_PointPropertiesTypeGet);
        }
        #endregion

        #endregion

        #region Commands

        /// <summary>
        /// Marks data points of the Data objects that lie within MaxDst of the Ref surfaces. A
        /// nonzero Resize then unmarks points near the reference boundaries. All numbers are
        /// written with '.' as the decimal separator: in a culture that prints 0,5 the script gets
        /// 0.5. Before returning, the script restores the original marking mode and treeview
        /// selection.
        /// </summary>
        public void SelectSurface(IEnumerable<String> inStrArrData, IEnumerable<String> inStrArrRef,
            double inDblMaxDst, double inDblResize, double inDblMaxAng)
        {
            var script = new StringBuilder();

            // Turns ["A","B"] into {"A","B"}. An empty sequence becomes {""}, a list holding one
            // empty name.
            var param = String.Join(qt + "," + qt, inStrArrData);
            param = "{" + qt + param + qt + "}";
            script.AppendLine("DECLARE Data " + param);

            param = String.Join(qt + "," + qt, inStrArrRef);
            param = "{" + qt + param + qt + "}";
            script.AppendLine("DECLARE Ref " + param);

            script.AppendLine("DECLARE MaxDst " + inDblMaxDst.ToString().Replace(",", "."));
            script.AppendLine("DECLARE MaxAng " + inDblMaxAng.ToString().Replace(",", "."));
            script.AppendLine("DECLARE Resize " + inDblResize.ToString().Replace(",", "."));

            // SelMode receives the current marking mode so it can be restored. The option arrays
            // are indexed from 1 in the script: USE_OBJ[2] is "Specific", USE_DATA[1] is "Surface"
            // and PNTS_BEY_BND[1] is "Ignore".
            script.AppendLine("DECLARE SelMode");
            script.AppendLine(@"DECLARE USE_OBJ { ""All"", ""Specific"" }");
            script.AppendLine(@"DECLARE USE_DATA { ""Surface"", ""Boundary"", ""All"", ""Specific"" }");
            script.AppendLine(@"DECLARE PNTS_BEY_BND { ""Ignore"", ""Measure to Surface Extension"", ""Measure to Boundary"" }");
            script.AppendLine(@"DECLARE DEV_SIGN { ""Keep Positive"", ""Keep Negative"" }");
            script.AppendLine(@"DECLARE ON ""On""");
            script.AppendLine(@"DECLARE OFF ""Off""");

            // Saves the selection and marking mode, switches off the max-angle option, and clears
            // any element selection before marking starts.
            script.AppendFormat(trvObjSelPush);
            script.AppendLine("SELECT ELEMENTS MODE MARKING_TYPE GET ( SelMode )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS USE_MAX_ANGLE ( $OFF )");
            script.AppendLine("SELECT ELEMENTS NONE");
            script.AppendFormat(trvObjSelNone);
            script.AppendLine("TREEVIEW OBJECT SELECT ( $Data )");
            script.AppendLine("TREEVIEW OBJECT VIEW RESTORE ()");
            script.AppendFormat(trvObjSelNone);
            // Data and Ref are selected together before EDIT OBJECT USE, so that both sets are the
            // objects in use for the selection commands that follow.
            script.AppendLine("TREEVIEW OBJECT SELECT ( $Data )");
            script.AppendLine("TREEVIEW OBJECT SELECT ( $Ref )");
            script.AppendFormat(edtObjUse);

            // In MARK mode, points within MaxDst of the specific Ref surfaces are added. The angle
            // limit is applied only when MaxAng is nonzero, so 0 switches it off.
            script.AppendLine("SELECT ELEMENTS MODE MARK");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS REFERENCE_OBJECTS ( $USE_OBJ[2] )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS REFERENCE_OBJECTS SPECIFIC ( $Ref )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS DATA_OBJECTS ( $USE_DATA[1] )");
            script.AppendLine(
                "SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS DATA_POINTS_BEYOND_BOUNDARY ( $PNTS_BEY_BND[1] )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS MAX_DISTANCE( $MaxDst )");
            script.AppendLine("IF $MaxAng != 0");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS USE_MAX_ANGLE ( $ON )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS MAX_ANGLE ( $MaxAng )");
            script.AppendLine("ELSE");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS USE_MAX_ANGLE ( $OFF )");
            script.AppendFormat(endif);
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS USE_DEVIATION_SIGN ( $OFF )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES");

            // For a negative Resize, the specific boundary options are set and points within
            // ABS(Resize) are unmarked. Any nonzero Resize then runs the boundary unmark again at
            // ABS(Resize). For example, Resize -2 unmarks at distance 2 twice. A positive Resize
            // uses whatever boundary options the application currently holds.
            script.AppendLine("IF $Resize != 0");
            script.AppendLine("SELECT ELEMENTS MODE UNMARK");

            script.AppendLine("IF $Resize < 0");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS DATA_OBJECTS ( $USE_OBJ[2] )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS DATA_OBJECTS SPECIFIC ( $Data )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS REFERENCE_OBJECTS ( $USE_OBJ[2] )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS REFERENCE_OBJECTS SPECIFIC( $Ref )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS MAX_DISTANCE ( expr(ABS($Resize)) )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS USE_DEVIATION_SIGN ( $Off )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES");
            script.AppendFormat(endif);

            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS MAX_DISTANCE( expr(ABS($Resize)) )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES");
            script.AppendFormat(endif);
            // Marking mode and selection are restored in reverse order of how they were saved, and
            // both sit outside the IF blocks, so they run for every Resize value.
            script.AppendLine("SELECT ELEMENTS MODE MARKING_TYPE ( $SelMode )");
            script.AppendFormat(trvObjSelPop);

            Custom(script.ToString()).Execute();
        }

        /// <summary>
        /// Works like SelectSurface, but the first surface pass marks points within RangeWidth
        /// instead of MaxDst. After the Offset boundary step, the script switches to TOGGLE mode
        /// and repeats the surface selection with MaxDst. A negative Offset finally unmarks points
        /// within ABS(Offset) of the boundaries again.
        /// </summary>
        public void SelectSurfaceRange(IEnumerable<String> inStrArrData, IEnumerable<String> inStrArrRef, double inDblMaxDst,
            double inDblRangeWidth, double inDblOffset, double inDblMaxAng)
        {
            var script = new StringBuilder();

            var param = String.Join(qt + "," + qt, inStrArrData);
            param = "{" + qt + param + qt + "}";
            script.AppendLine("DECLARE Data " + param);

            param = String.Join(qt + "," + qt, inStrArrRef);
            param = "{" + qt + param + qt + "}";
            script.AppendLine("DECLARE Ref " + param);

            script.AppendLine("DECLARE MaxDst " + inDblMaxDst.ToString().Replace(",", "."));
            script.AppendLine("DECLARE MaxAng " + inDblMaxAng.ToString().Replace(",", "."));
            script.AppendLine("DECLARE RangeWidth " + inDblRangeWidth.ToString().Replace(",", "."));
            script.AppendLine("DECLARE Offset " + inDblOffset.ToString().Replace(",", "."));

            script.AppendLine("DECLARE SelMode");
            script.AppendLine(@"DECLARE USE_OBJ { ""All"", ""Specific"" }");
            script.AppendLine(@"DECLARE USE_DATA { ""Surface"", ""Boundary"", ""All"", ""Specific"" }");
            script.AppendLine(@"DECLARE PNTS_BEY_BND { ""Ignore"", ""Measure to Surface Extension"", ""Measure to Boundary"" }");
            script.AppendLine(@"DECLARE DEV_SIGN { ""Keep Positive"", ""Keep Negative"" }");
            script.AppendLine(@"DECLARE ON ""On""");
            script.AppendLine(@"DECLARE OFF ""Off""");

            script.AppendFormat(trvObjSelPush);
            script.AppendLine("SELECT ELEMENTS MODE MARKING_TYPE GET ( SelMode )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS USE_MAX_ANGLE ( $OFF )");
            script.AppendLine("SELECT ELEMENTS NONE");
            script.AppendFormat(trvObjSelNone);
            script.AppendLine("TREEVIEW OBJECT SELECT ( $Data )");
            script.AppendLine("TREEVIEW OBJECT VIEW RESTORE ()");
            script.AppendFormat(trvObjSelNone);
            script.AppendLine("TREEVIEW OBJECT SELECT ( $Data )");
            script.AppendLine("TREEVIEW OBJECT SELECT ( $Ref )");
            script.AppendFormat(edtObjUse);
            script.AppendLine("SELECT ELEMENTS MODE MARK");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS REFERENCE_OBJECTS ( $USE_OBJ[2] )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS REFERENCE_OBJECTS SPECIFIC ( $Ref )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS DATA_OBJECTS ( $USE_DATA[1] )");
            script.AppendLine(
                "SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS DATA_POINTS_BEYOND_BOUNDARY ( $PNTS_BEY_BND[1] )");
            // RangeWidth, not MaxDst, sets the distance of this first pass; MaxDst is used only in
            // the toggle pass below.
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS MAX_DISTANCE( $RangeWidth )");
            script.AppendLine("IF $MaxAng != 0");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS USE_MAX_ANGLE ( $ON )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS MAX_ANGLE ( $MaxAng )");
            script.AppendLine("ELSE");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS USE_MAX_ANGLE ( $OFF )");
            script.AppendFormat(endif);
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS USE_DEVIATION_SIGN ( $OFF )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES");

            // As with Resize in SelectSurface, a nonzero Offset unmarks points near the
            // boundaries. A negative Offset first unmarks out to ABS(Offset)+RangeWidth from the
            // boundary. Example: Offset -2 with RangeWidth 1 gives 3. Both signs then unmark out to
            // ABS(Offset).
            script.AppendLine("IF $Offset != 0");
            script.AppendLine("SELECT ELEMENTS MODE UNMARK");

            script.AppendLine("IF $Offset < 0");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS DATA_OBJECTS ( $USE_OBJ[2] )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS DATA_OBJECTS SPECIFIC ( $Data )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS REFERENCE_OBJECTS ( $USE_OBJ[2] )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS REFERENCE_OBJECTS SPECIFIC( $Ref )");
            script.AppendLine(
                "SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS MAX_DISTANCE ( expr(ABS($Offset) + $RangeWidth) )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS USE_DEVIATION_SIGN ( $Off )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES");
            script.AppendFormat(endif);

            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS MAX_DISTANCE( expr(ABS($Offset)) )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES");
            script.AppendFormat(endif);

            // TOGGLE mode with the same surface options but with MaxDst, so points reached by both
            // passes are processed twice.
            script.AppendLine("SELECT ELEMENTS MODE TOGGLE");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS REFERENCE_OBJECTS ( $USE_OBJ[2] )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS REFERENCE_OBJECTS SPECIFIC ( $Ref )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS DATA_OBJECTS ( $USE_DATA[1] )");
            script.AppendLine(
                "SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS DATA_POINTS_BEYOND_BOUNDARY ( $PNTS_BEY_BND[1] )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS MAX_DISTANCE( $MaxDst )");
            script.AppendLine("IF $MaxAng != 0");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS USE_MAX_ANGLE ( $ON )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS MAX_ANGLE ( $MaxAng )");
            script.AppendLine("ELSE");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS USE_MAX_ANGLE ( $OFF )");
            script.AppendFormat(endif);
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS USE_DEVIATION_SIGN ( $OFF )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES");

            // Runs only for a negative Offset, after the toggle pass, and unmarks again at
            // ABS(Offset) alone, without adding RangeWidth.
            script.AppendLine("IF $Offset < 0");
            script.AppendLine("SELECT ELEMENTS MODE UNMARK");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS DATA_OBJECTS ( $USE_OBJ[2] )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS DATA_OBJECTS SPECIFIC ( $Data )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS REFERENCE_OBJECTS ( $USE_OBJ[2] )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS REFERENCE_OBJECTS SPECIFIC( $Ref )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS MAX_DISTANCE ( expr(ABS($Offset)) )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS USE_DEVIATION_SIGN ( $Off )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES");
            script.AppendFormat(endif);

            script.AppendLine("SELECT ELEMENTS MODE MARKING_TYPE ( $SelMode )");
            script.AppendFormat(trvObjSelPop);
            Custom(script.ToString()).Execute();
        }

        /// <summary>
        /// Changes the marking of data points near the mask primitives and leaves the treeview
        /// selection alone, so no push/pop is needed. The method is "ADD", "SUB" or "INV", giving
        /// MARK, UNMARK or TOGGLE; any other value keeps the current mode. The sign is "POS" or
        /// "NEG"; any other value switches the deviation-sign filter off. Nothing is selected
        /// unless the mask objects exist.
        /// </summary>
        public void SelectMask(IEnumerable<String> inStrArrData, IEnumerable<String> inStrArrMskObj, String inStrMethod,
            String inStrSign, double inDblMaxDst, double inDblMaxAng)
        {
            var script = new StringBuilder();

            var param = String.Join(qt + "," + qt, inStrArrData);
            param = "{" + qt + param + qt + "}";
            script.AppendLine("DECLARE Data " + param);

            param = String.Join(qt + "," + qt, inStrArrMskObj);
            param = "{" + qt + param + qt + "}";
            script.AppendLine("DECLARE MaskObj " + param);

            // The values are wrapped in quotes as they are, so the script compares them as string
            // literals.
            inStrMethod = qt + inStrMethod + qt;
            script.AppendLine("DECLARE MSK_METHOD " + inStrMethod);

            inStrSign = qt + inStrSign + qt;
            script.AppendLine("DECLARE MSK_SIGN " + inStrSign);

            script.AppendLine("DECLARE MaxDst " + inDblMaxDst.ToString().Replace(",", "."));
            script.AppendLine("DECLARE MaxAng " + inDblMaxAng.ToString().Replace(",", "."));
            script.AppendLine("DECLARE SelMode");
            script.AppendLine("DECLARE Exist");
            script.AppendLine(@"DECLARE ON ""On""");
            script.AppendLine(@"DECLARE OFF ""Off""");

            // The marking mode is saved here and restored on the last script line, whether or not
            // the existence check passes.
            script.AppendLine("SELECT ELEMENTS MODE MARKING_TYPE GET( SelMode )");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS PRIMITIVES ( " +
                              @"""Specific"" )");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS PRIMITIVES SPECIFIC ( $MaskObj )");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS DATA_OBJECTS ( " + @"""Specific"" )");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS DATA_OBJECTS SPECIFIC ( $Data )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS DIRECTION ( " + @"""Shortest"" )");

            // POS and NEG are replaced here with the option strings the application expects, which
            // the later sign checks test for.
            script.AppendLine("IF $MSK_SIGN == " + '"' + "POS" + '"');
            script.AppendLine("SET MSK_SIGN " + '"' + "Keep Positive" + '"');
            script.AppendLine("ELSE");
            script.AppendLine("IF $MSK_SIGN == " + '"' + "NEG" + '"');
            script.AppendLine("SET MSK_SIGN " + '"' + "Keep Negative" + '"');
            script.AppendFormat(endif);
            script.AppendFormat(endif);

            // Exist is set by the script. Every step down to the matching ENDIF, including the
            // selection itself, runs only when it equals 1.
            script.AppendLine("TREEVIEW NAME EXIST ($MaskObj, Exist)");
            script.AppendLine("IF $Exist == 1");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS MAX_DISTANCE ( $MaxDst )");
            // Here MaxAng must be above 0, so a negative angle also switches the limit off, unlike
            // the != 0 test in the surface methods.
            script.AppendLine("IF $MaxAng > 0");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS USE_MAX_ANGLE ( $ON )");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS MAX_ANGLE ( $MaxAng )");
            script.AppendLine("ELSE");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS USE_MAX_ANGLE ( $OFF )");
            script.AppendFormat(endif);
            // Adds an empty line to the script.
            script.AppendLine("");
            script.AppendLine("IF $MSK_METHOD:r == " + '"' + "ADD" + '"');
            script.AppendLine("SELECT ELEMENTS MODE MARK");
            script.AppendFormat(endif);
            script.AppendLine("IF $MSK_METHOD:r == " + '"' + "SUB" + '"');
            script.AppendLine("SELECT ELEMENTS MODE UNMARK");
            script.AppendFormat(endif);
            script.AppendLine("IF $MSK_METHOD:r == " + '"' + "INV" + '"');
            script.AppendLine("SELECT ELEMENTS MODE TOGGLE");
            script.AppendFormat(endif);

            // After the mapping above, only the two option strings switch the sign filter on, and
            // the mapped text is passed directly as the sign to keep.
            script.AppendLine("IF $MSK_SIGN == " + '"' + "Keep Positive" + '"');
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS USE_DEVIATION_SIGN ( $ON )");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS DEVIATION_SIGN ( $MSK_SIGN )");
            script.AppendLine("ELSE");
            script.AppendLine("IF $MSK_SIGN == " + '"' + "Keep Negative" + '"');
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS USE_DEVIATION_SIGN ( $ON )");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS DEVIATION_SIGN ( $MSK_SIGN )");
            script.AppendLine("ELSE");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS USE_DEVIATION_SIGN ( $OFF )");
            script.AppendFormat(endif);
            script.AppendFormat(endif);

            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES");
            script.AppendFormat(endif);
            script.AppendLine("SELECT ELEMENTS MODE MARKING_TYPE ( $SelMode )");

            Custom(script.ToString()).Execute();
        }

        /// <summary>
        /// Marks the points of the polygonal boundaries under the current treeview selection. With
        /// Ref as the object in use, it then unmarks the points that lie within MaxDst of the
        /// specific Ref surfaces. Finally, in TOGGLE mode it processes the polygonal boundaries
        /// again, then restores mode and selection.
        /// </summary>
        public void SelectPolygonBndFromRef(IEnumerable<String> inStrArrData, IEnumerable<String> inStrArrRef,
            double inDblMaxDst, double inDblMaxAng)
        {
            var script = new StringBuilder();

            var param = String.Join(qt + "," + qt, inStrArrData);
            param = "{" + qt + param + qt + "}";
            script.AppendLine("DECLARE Data " + param);

            param = String.Join(qt + "," + qt, inStrArrRef);
            param = "{" + qt + param + qt + "}";
            script.AppendLine("DECLARE Ref " + param);

            script.AppendLine("DECLARE MaxDst " + inDblMaxDst.ToString().Replace(",", "."));
            script.AppendLine("DECLARE MaxAng " + inDblMaxAng.ToString().Replace(",", "."));

            script.AppendLine("DECLARE SelMode");
            script.AppendLine(@"DECLARE ON ""On""");
            script.AppendLine(@"DECLARE OFF ""Off""");

            script.AppendFormat(trvObjSelPush);
            script.AppendLine("SELECT ELEMENTS MODE MARKING_TYPE GET ( SelMode )");
            script.AppendLine("SELECT ELEMENTS MODE MARK");
            // This runs before the treeview selection is changed, so it uses whatever was selected
            // when the method was called.
            script.AppendLine("SELECT DATA_POINTS FROM_POLYGONAL_BOUNDARIES");
            script.AppendLine("SELECT ELEMENTS MODE UNMARK");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS REFERENCE_OBJECTS ( " + @"""Specific"" )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS REFERENCE_OBJECTS SPECIFIC ( $Ref )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS DATA_OBJECTS ( " + @"""Specific"" )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS DATA_OBJECTS SPECIFIC ( $Data )");
            // The boundary options are set for Ref and Data here, although this script runs only
            // the surface and polygonal selections.
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS REFERENCE_OBJECTS ( " +
                              @"""Specific"" )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS REFERENCE_OBJECTS SPECIFIC ( $Ref )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS DATA_OBJECTS ( " + @"""Specific"" )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS DATA_OBJECTS SPECIFIC ( $Data )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS MAX_DISTANCE ( $MaxDst )");
            script.AppendLine("IF $MaxAng > 0");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS USE_MAX_ANGLE ( $ON )");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS MAX_ANGLE ( $MaxAng )");
            script.AppendLine("ELSE");
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES OPTIONS USE_MAX_ANGLE ( $OFF )");
            script.AppendFormat(endif);
            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_BOUNDARIES OPTIONS DIRECTION( " +
                              @"""Shortest to Boundary"" )");

            // Only Ref is made the object in use before the surface selection, which then runs in
            // the UNMARK mode set above.
            script.AppendFormat(trvObjSelNone);
            script.AppendLine("TREEVIEW OBJECT SELECT ( $Ref )");
            script.AppendFormat(edtObjUse);

            script.AppendLine("SELECT DATA_POINTS FROM_REFERENCE_SURFACES");
            script.AppendLine("SELECT ELEMENTS MODE TOGGLE");
            script.AppendLine("SELECT DATA_POINTS FROM_POLYGONAL_BOUNDARIES");
            script.AppendLine("SELECT ELEMENTS MODE MARKING_TYPE ( $SelMode )");
            script.AppendFormat(trvObjSelPop);

            Custom(script.ToString()).Execute();
        }

        /// <summary>
        /// Same pattern as SelectPolygonBndFromRef, with feature primitives in place of reference
        /// surfaces. It marks the polygonal boundaries of Data and unmarks points within MaxDst of
        /// the specific primitives. Then, with the primitives in use, it toggles the Data
        /// boundaries, and restores mode and selection.
        /// </summary>
        public void SelectPolygonBndFromPrim(IEnumerable<String> inStrArrData, IEnumerable<String> inStrArrPrim,
            double inDblMaxDst, double inDblMaxAng)
        {
            var script = new StringBuilder();

            var param = String.Join(qt + "," + qt, inStrArrData);
            param = "{" + qt + param + qt + "}";
            script.AppendLine("DECLARE Data " + param);

            param = String.Join(qt + "," + qt, inStrArrPrim);
            param = "{" + qt + param + qt + "}";
            script.AppendLine("DECLARE Prim " + param);

            script.AppendLine("DECLARE MaxDst " + inDblMaxDst.ToString().Replace(",", "."));
            script.AppendLine("DECLARE MaxAng " + inDblMaxAng.ToString().Replace(",", "."));

            script.AppendLine("DECLARE SelMode");
            script.AppendLine(@"DECLARE ON ""On""");
            script.AppendLine(@"DECLARE OFF ""Off""");

            script.AppendFormat(trvObjSelPush);
            script.AppendLine("SELECT ELEMENTS MODE MARKING_TYPE GET ( SelMode )");
            script.AppendLine("SELECT ELEMENTS MODE MARK");
            // Unlike the reference-surface variant, Data is selected explicitly before the first
            // boundary selection, so the user's earlier selection does not affect it.
            script.AppendFormat(trvObjSelNone);
            script.AppendLine("TREEVIEW OBJECT SELECT ( $Data )");
            script.AppendLine("SELECT DATA_POINTS FROM_POLYGONAL_BOUNDARIES");
            script.AppendLine("SELECT ELEMENTS MODE UNMARK");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS DIRECTION ( " + @"""Shortest"" )");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS PRIMITIVES ( " + @"""Specific"" )");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS PRIMITIVES SPECIFIC ( $Prim )");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS DATA_OBJECTS ( " + @"""Specific"" )");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS DATA_OBJECTS SPECIFIC ( $Data )");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS MAX_DISTANCE ( $MaxDst )");
            script.AppendLine("IF $MaxAng > 0");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS USE_MAX_ANGLE ( $ON )");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS MAX_ANGLE ( $MaxAng )");
            script.AppendLine("ELSE");
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES OPTIONS USE_MAX_ANGLE ( $OFF )");
            script.AppendFormat(endif);
            script.AppendLine("SELECT DATA_POINTS FROM_FEATURE_PRIMITIVES");
            script.AppendFormat(trvObjSelNone);
            // The primitives are made the objects in use before the mode switches to TOGGLE and
            // Data is selected again for the last boundary pass.
            script.AppendLine("TREEVIEW OBJECT SELECT ( $Prim )");
            script.AppendFormat(edtObjUse);
            script.AppendLine("SELECT ELEMENTS MODE TOGGLE");
            script.AppendFormat(trvObjSelNone);
            script.AppendLine("TREEVIEW OBJECT SELECT ( $Data )");
            script.AppendLine("SELECT DATA_POINTS FROM_POLYGONAL_BOUNDARIES");
            script.AppendLine("SELECT ELEMENTS MODE MARKING_TYPE ( $SelMode )");
            script.AppendFormat(trvObjSelPop);

            Custom(script.ToString()).Execute();
        }
        #endregion

        #region Object Compare
        /// <summary>
        /// If either object cannot be compared, the result is reported as equal. Otherwise the
        /// comparison uses the tolerance comparers and skips the listed properties. The type of
        /// pwObject1 alone decides whether its own Compare is used. Custom properties are always
        /// compared afterwards into the same result. A null argument throws at CanBeCompared.
        /// </summary>
        public static ObjectComparerResult ComparePwObject(IPwObject pwObject1, IPwObject pwObject2,
            bool allowCustomCompare = true)
        {
            if (!pwObject1.CanBeCompared || !pwObject2.CanBeCompared)
            {
                return new ObjectComparerResult {AreEqual = true};
            }

            var options = new ObjectCompareOptions();

            // All comparers except the normal-vector comparer take the XYZ tolerance, and the
            // sub-object comparer takes none.
            options.SpezialComparers.Add(new Dim3DComparer(EqualityToleranceXyz));
            options.SpezialComparers.Add(new Vec3DPropertyComparer(EqualityToleranceXyz));
            options.SpezialComparers.Add(new DoubleComparer(EqualityToleranceXyz));
            options.SpezialComparers.Add(new Vec3DComparer(Vec3DComparer.Usage.Xyz, EqualityToleranceXyz));
            options.SpezialComparers.Add(new ToleranceComparer(EqualityToleranceXyz));
            options.SpezialComparers.Add(new DimComparer(EqualityToleranceXyz));
            options.SpezialComparers.Add(new Vec3DNormalComparer(EqualityToleranceIjk));
            options.SpezialComparers.Add(new SubObjectComparer());

            // Excluding these names affects only the generic or custom comparison. Custom
            // properties are checked separately below.
            options.IgnoredProperties.Add("CustomProperties");
            options.IgnoredProperties.Add("NameCmd");
            options.IgnoredProperties.Add("HasNominal");
            options.IgnoredProperties.Add("HasMeasured");
            options.IgnoredProperties.Add("DependencyType");
            options.IgnoredProperties.Add("Measured");
            options.IgnoredProperties.Add("OtherObjects");
            options.IgnoredProperties.Add("Point");
            options.IgnoredProperties.Add("UsedInAlign");
            options.IgnoredProperties.Add("Flags");
            options.IgnoredProperties.Add("HasToleranceDefined");

            ObjectComparerResult result;
            if (pwObject1 is ICustomObjectCompare && allowCustomCompare)
            {
                // custom compare
                result = ((ICustomObjectCompare) pwObject1).Compare(pwObject2, options);
            }
            else
            {
                result =
                    ObjectComparer.PublicInstancePropertiesEqual<IPwObject>(pwObject1, pwObject2, options);
            }



            // This runs on both paths, so a custom Compare cannot skip the custom-property check,
            // and any differences are added to the same result object.
            CustomPropertiesComparer.Compare(pwObject1, pwObject2, result, new PropertyPath());

            return result;
        }
        #endregion
        #region PolyWorks MainWindow mgmt
        /// <summary>
        /// Captures the foreground window as the main window only when its title starts with
        /// "PolyWorks", ignoring case. It must be called while the application is in front, and any
        /// other title keeps the earlier value. A null title fails the == true test, and exceptions
        /// are only logged at debug level, so callers never see them.
        /// </summary>
        public static void ResolvePolyWorksMainWindow()
        {
            try
            {
                string foregroundTitle = User32Dll.GetForegroundWindowTitle();
                if (foregroundTitle?.StartsWith("PolyWorks", true, CultureInfo.InvariantCulture) == true)
                {
                    _polyWorksMainWindow = User32Dll.GetForegroundWindowAsIwin32();
                }
            }
            catch (Exception e)
            {
                Log.Debug("Error while ResolvePolyWorksMainWindow " + e, "ResolvePolyWorksMainWindow");
            }
        }
        #endregion
    }
}
