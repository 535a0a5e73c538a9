// Replacement of the macro-command library, written from this project's calls: the command factories, each named by its macro keywords.
using Names = System.Collections.Generic.IEnumerable<string>;

namespace MsclEngine
{
    // Every factory is one call of the generic builder: the method name is the macro text, the arguments follow in order,
    // out and ref values by their parameter name (TreeviewComparison_PointPropertiesSurface_NormalGet(out i, out j, out k, "cp1")
    // is TREEVIEW COMPARISON_POINT PROPERTIES SURFACE_NORMAL GET ( i, j, k, "cp1" )).
    public partial class Command
    {
        public static Command AlignTransform_Using_MatrixCreateFrom_FileSelected_Objets(string file, string onOff, Names objects) => Make(N(), file, onOff, objects);

        public static Command EditObjectCustom_PropertiesAdd(Names properties) => Make(N(), properties);
        public static Command EditObjectCustom_PropertiesName(string oldName, string newName) => Make(N(), oldName, newName);
        public static Command EditObjectCustom_PropertiesNameAllGet(out MStringList names) => Make(N(), names = new MStringList());
        public static Command EditObjectDelete(string name = null) => Make(N(), name);
        public static Command EditObjectInvert_Orientation2(string name) => Make(N(), name);
        public static Command EditObjectInvert_Orientation2Axis(string onOff) => Make(N(), onOff);
        public static Command EditObjectInvert_Orientation2In_Space(string onOff) => Make(N(), onOff);

        public static Command FeatureAngleCreate(string feature, string referenceFeature, string name) => Make(N(), feature, referenceFeature, name);
        public static Command FeatureDistanceCreate(string feature, string referenceFeature, string name) => Make(N(), feature, referenceFeature, name);
        public static Command FeatureOptionsCreate_Dependencies(string onOff) => Make(N(), onOff);
        public static Command FeatureOptionsCreate_DependenciesGet(out MString onOff) => Make(N(), onOff = new MString());
        public static Command FeaturePrimitiveCircleCreate(double x, double y, double z, double i, double j, double k, double radius, string state, string name) => Make(N(), x, y, z, i, j, k, radius, state, name);
        public static Command FeaturePrimitiveConeCreate(double x, double y, double z, double i, double j, double k, double angle, double distanceFromApex, double length, string state, string name) => Make(N(), x, y, z, i, j, k, angle, distanceFromApex, length, state, name);
        public static Command FeaturePrimitiveCylinderCreate(double x, double y, double z, double i, double j, double k, double radius, double length, string state, string name) => Make(N(), x, y, z, i, j, k, radius, length, state, name);
        public static Command FeaturePrimitiveEllipseCreate(double x, double y, double z, double majorI, double majorJ, double majorK, double i, double j, double k, double majorDiameter, double minorDiameter, string state, string name) => Make(N(), x, y, z, majorI, majorJ, majorK, i, j, k, majorDiameter, minorDiameter, state, name);
        public static Command FeaturePrimitiveLineCreateFrom_Origin_And_Orientation(double x, double y, double z, double i, double j, double k, double length, string state, string name) => Make(N(), x, y, z, i, j, k, length, state, name);
        public static Command FeaturePrimitiveLineFrom_Center_Points(string name) => Make(N(), name);
        public static Command FeaturePrimitivePlaneCreateFrom_Point_And_Normal(double x, double y, double z, double i, double j, double k, string state, string name, string option, double? size, double sides) => Make(N(), x, y, z, i, j, k, state, name, option, size, sides);
        public static Command FeaturePrimitivePointCreate(double x, double y, double z, string state, string name) => Make(N(), x, y, z, state, name);
        public static Command FeaturePrimitivePointFrom_Circles(string name) => Make(N(), name);
        public static Command FeaturePrimitivePointFrom_Comparison_Points5(string a, string b, string c, string name, string e) => Make(N(), a, b, c, name, e);
        public static Command FeaturePrimitivePointFrom_Cones(string name) => Make(N(), name);
        public static Command FeaturePrimitivePointFrom_Cylinder_Midpoints(string name) => Make(N(), name);
        public static Command FeaturePrimitivePointFrom_Ellipses(string name) => Make(N(), name);
        public static Command FeaturePrimitivePointFrom_Lines(string name) => Make(N(), name);
        public static Command FeaturePrimitivePointFrom_Points(string name) => Make(N(), name);
        public static Command FeaturePrimitivePointFrom_Polygons(string name) => Make(N(), name);
        public static Command FeaturePrimitivePointFrom_Rectangles(string name, string option) => Make(N(), name, option);
        public static Command FeaturePrimitivePointFrom_Slots(string name, string option) => Make(N(), name, option);
        public static Command FeaturePrimitivePointFrom_Spheres(string name, string option) => Make(N(), name, option);
        public static Command FeaturePrimitivePolygonCreate(double sides, double x, double y, double z, double vertexI, double vertexJ, double vertexK, double i, double j, double k, double diameter, string state, string name) => Make(N(), sides, x, y, z, vertexI, vertexJ, vertexK, i, j, k, diameter, state, name);
        public static Command FeaturePrimitiveRectangleCreate(double x, double y, double z, double lengthI, double lengthJ, double lengthK, double i, double j, double k, double length, double width, double? cornerRadius, string state, string name, string option) => Make(N(), x, y, z, lengthI, lengthJ, lengthK, i, j, k, length, width, cornerRadius, state, name, option);
        public static Command FeaturePrimitiveSlotCreate(double x, double y, double z, double lengthI, double lengthJ, double lengthK, double i, double j, double k, double length, double width, string state, string name, string option) => Make(N(), x, y, z, lengthI, lengthJ, lengthK, i, j, k, length, width, state, name, option);
        public static Command FeaturePrimitiveSphereCreate(double x, double y, double z, double radius, string state, string name, string option) => Make(N(), x, y, z, radius, state, name, option);

        public static Command LayerCreate(string name) => Make(N(), name);
        public static Command LayerNameAllGet(out MStringList names) => Make(N(), names = new MStringList());

        public static Command MacroCommandEcho(string onOff) => Make(N(), onOff);
        public static Command MacroEnd_On_Error(string onOff) => Make(N(), onOff);
        public static Command Macro_ScriptFavorite(string file) => Make(N(), file);
        public static Command Macro_ScriptNameAllGet(string category, out MStringList names) => Make(N(), category, names = new MStringList());

        public static Command MeasureComparison_PointOptionsCreate_Back_Points(string onOff) => Make(N(), onOff);
        public static Command MeasureComparison_PointOptionsRadiusGet(out MDbl radius) => Make(N(), radius = new MDbl());
        public static Command MeasureComparison_PointSurfaceCreateNumerically(double x, double y, double z, string name, double i, double j, double k) => Make(N(), x, y, z, name, i, j, k);
        public static Command MeasureComparison_PointSurfaceOptionsCreateLinked_ObjectType(string type) => Make(N(), type);
        public static Command MeasureComparison_PointSurfaceOptionsCreateUse_Linked_Object(string onOff) => Make(N(), onOff);
        public static Command MeasureComparison_PointTrimCreateNumerically(double x, double y, double z, string name, double edgeI, double edgeJ, double edgeK, double? i, double? j, double? k) => Make(N(), x, y, z, name, edgeI, edgeJ, edgeK, i, j, k);
        public static Command MeasureComparison_PointTrimOptionsCreateUse_Linked_Reference_Object(string onOff) => Make(N(), onOff);
        public static Command MeasureControlAdd(string type, string name, out MString control, Names objects) => Make(N(), type, name, control = new MString(), objects);
        public static Command MeasureControlNameAllGet(out MStringList names, string name) => Make(N(), names = new MStringList(), name);
        public static Command MeasureControlRemove(Names controls, Names objects) => Make(N(), controls, objects);
        public static Command MeasureControlTestTolerance_Zone_ResultGet(string type, out MString result, string name) => Make(N(), type, result = new MString(), name);
        public static Command MeasureControlTolerance_ZoneLimits(Names controls, double? upper, double? innerUpper, double? innerLower, double? lower, Names objects) => Make(N(), controls, upper, innerUpper, innerLower, lower, objects);
        public static Command MeasureControlTolerance_ZoneLimitsGet(string control, ref MDbl upper, ref MDbl innerUpper, ref MDbl innerLower, ref MDbl lower, string name) => Make(N(), control, upper ?? (upper = new MDbl()), innerUpper ?? (innerUpper = new MDbl()), innerLower ?? (innerLower = new MDbl()), lower ?? (lower = new MDbl()), name);
        public static Command MeasureCross_SectionCreate(double x, double y, double z, double i, double j, double k, string name, double? centerX, double? centerY, double? centerZ, double? heightI, double? heightJ, double? heightK, double? height, double? width) => Make(N(), x, y, z, i, j, k, name, centerX, centerY, centerZ, heightI, heightJ, heightK, height, width);
        public static Command MeasureCustom_MeasurementNumericalCreateNumerically(double x, double y, double z, double i, double j, double k, string name) => Make(N(), x, y, z, i, j, k, name);
        public static Command MeasureCustom_MeasurementQualitativeCreateNumerically(double x, double y, double z, double i, double j, double k, string name) => Make(N(), x, y, z, i, j, k, name);
        public static Command MeasureExtractMeasured(Names objects) => Make(N(), objects);
        public static Command MeasureExtractNominal(Names objects) => Make(N(), objects);
        public static Command MeasureGaugeFlush_And_GapCreate(double x, double y, double z, double i, double j, double k, string name, double heightI, double heightJ, double heightK, double height, double width, string useAngle, double angle, double trs3DDeviation, double trsMaxStdDeviation, double trsCsMax, double trsCsMin, double bestFitDistance) => Make(N(), x, y, z, i, j, k, name, heightI, heightJ, heightK, height, width, useAngle, angle, trs3DDeviation, trsMaxStdDeviation, trsCsMax, trsCsMin, bestFitDistance);
        public static Command MeasureMacro_ScriptExecute(Names objects) => Make(N(), objects);
        public static Command MeasureObjectOptionsMeasurement_MethodGet(out MString method) => Make(N(), method = new MString());
        public static Command MeasureReference_TargetPointFeatureCreateFrom_Objects(string name, Names objects) => Make(N(), name, objects);
        public static Command MeasureReference_TargetPointSurfaceCreateNumerically(double x, double y, double z, double? i, double? j, double? k, string name) => Make(N(), x, y, z, i, j, k, name);

        public static Command PieceNew() => Make(N());
        public static Command PiecePropertiesStandardGet(string property, out MString value) => Make(N(), property, value = new MString());
        public static Command ProjectPropertiesCustom(string property, string value) => Make(N(), property, value);
        public static Command ProjectPropertiesCustomAdd(string property, string value) => Make(N(), property, value);
        public static Command ProjectPropertiesCustomGet(string property, out MString value) => Make(N(), property, value = new MString());
        public static Command ProjectUpdateAuto_Update(string onOff) => Make(N(), onOff);
        public static Command Report_ItemTableFrom_Selected_Objects(Names objects) => Make(N(), objects);

        public static Command TreeviewComparison_PointGroup(string group, Names objects) => Make(N(), group, objects);
        public static Command TreeviewComparison_PointNameAllGet(out MStringList names) => Make(N(), names = new MStringList());
        public static Command TreeviewComparison_PointNameSelectedGet(out MStringList names) => Make(N(), names = new MStringList());
        public static Command TreeviewComparison_PointPropertiesMeasured(double x, double y, double z, string name) => Make(N(), x, y, z, name);
        public static Command TreeviewComparison_PointPropertiesSurface_Normal(double i, double j, double k, Names objects) => Make(N(), i, j, k, objects);
        public static Command TreeviewComparison_PointPropertiesSurface_NormalGet(out MDbl i, out MDbl j, out MDbl k, string name) => Make(N(), i = new MDbl(), j = new MDbl(), k = new MDbl(), name);
        public static Command TreeviewComparison_PointPropertiesTypeGet(out MString type, string name) => Make(N(), type = new MString(), name);
        public static Command TreeviewComparison_PointSelectUnmeasured() => Make(N());
        public static Command TreeviewComparison_PointSurfacePropertiesExtractMeasuredData_Objects(string value, string name) => Make(N(), value, name);
        public static Command TreeviewComparison_PointSurfacePropertiesExtractMeasuredExtraction_Type(string value, string name) => Make(N(), value, name);
        public static Command TreeviewComparison_PointSurfacePropertiesExtractMeasuredUse_Max_Data_To_Nominal_Surface_Angle(string onOff) => Make(N(), onOff);
        public static Command TreeviewComparison_PointSurfacePropertiesMeasurement_Method(string method, string name) => Make(N(), method, name);
        public static Command TreeviewComparison_PointSurfacePropertiesNb_Data_PointsGet(out MInt count, string name) => Make(N(), count = new MInt(), name);
        public static Command TreeviewComparison_PointSurfacePropertiesPoint(double x, double y, double z, string name) => Make(N(), x, y, z, name);
        public static Command TreeviewComparison_PointSurfacePropertiesRadius(double radius, string name) => Make(N(), radius, name);
        public static Command TreeviewComparison_PointTrimPropertiesEdge_Vector(double i, double j, double k, Names objects) => Make(N(), i, j, k, objects);
        public static Command TreeviewComparison_PointTrimPropertiesEdge_VectorGet(out MDbl i, out MDbl j, out MDbl k, string name) => Make(N(), i = new MDbl(), j = new MDbl(), k = new MDbl(), name);
        public static Command TreeviewComparison_PointTrimPropertiesExtractMeasuredData_Objects(string value, string name) => Make(N(), value, name);
        public static Command TreeviewComparison_PointTrimPropertiesExtractMeasuredExtraction_TypeAlong_Edge_Vector(string value, string name) => Make(N(), value, name);
        public static Command TreeviewComparison_PointTrimPropertiesExtractMeasuredUse_Max_Data_To_Nominal_Edge_Angle(string onOff, string name) => Make(N(), onOff, name);
        public static Command TreeviewComparison_PointTrimPropertiesMeasurement_Method(string method, string name) => Make(N(), method, name);
        public static Command TreeviewComparison_PointTrimPropertiesPoint(double x, double y, double z, string name) => Make(N(), x, y, z, name);
        public static Command TreeviewComparison_PointTrimPropertiesRadius(double radius, string name) => Make(N(), radius, name);

        public static Command TreeviewCross_SectionNameAllGet(out MStringList names) => Make(N(), names = new MStringList());
        public static Command TreeviewCross_SectionNameSelectedGet(out MStringList names) => Make(N(), names = new MStringList());
        public static Command TreeviewCross_SectionPropertiesMeasurement_Method(string method, string name) => Make(N(), method, name);
        public static Command TreeviewCross_SectionPropertiesMeasurement_ZoneCenter_Point(double x, double y, double z, string name) => Make(N(), x, y, z, name);
        public static Command TreeviewCross_SectionPropertiesMeasurement_ZoneCenter_PointGet(out MDbl x, out MDbl y, out MDbl z, string name) => Make(N(), x = new MDbl(), y = new MDbl(), z = new MDbl(), name);
        public static Command TreeviewCross_SectionPropertiesMeasurement_ZoneHeight(double height, string name) => Make(N(), height, name);
        public static Command TreeviewCross_SectionPropertiesMeasurement_ZoneHeightGet(out MDbl height, string name) => Make(N(), height = new MDbl(), name);
        public static Command TreeviewCross_SectionPropertiesMeasurement_ZoneHeight_Vector(double i, double j, double k, string name) => Make(N(), i, j, k, name);
        public static Command TreeviewCross_SectionPropertiesMeasurement_ZoneHeight_VectorGet(out MDbl i, out MDbl j, out MDbl k, string name) => Make(N(), i = new MDbl(), j = new MDbl(), k = new MDbl(), name);
        public static Command TreeviewCross_SectionPropertiesMeasurement_ZoneWidth(double width, string name) => Make(N(), width, name);
        public static Command TreeviewCross_SectionPropertiesMeasurement_ZoneWidthGet(out MDbl width, string name) => Make(N(), width = new MDbl(), name);
        public static Command TreeviewCross_SectionPropertiesPlaneNormalGet(out MDbl i, out MDbl j, out MDbl k, string name) => Make(N(), i = new MDbl(), j = new MDbl(), k = new MDbl(), name);
        public static Command TreeviewCross_SectionPropertiesPlaneOriginGet(out MDbl x, out MDbl y, out MDbl z, string name) => Make(N(), x = new MDbl(), y = new MDbl(), z = new MDbl(), name);
        public static Command TreeviewCross_SectionSelectUnmeasured() => Make(N());

        public static Command TreeviewCustom_MeasurementNameAllGet(out MStringList names) => Make(N(), names = new MStringList());
        public static Command TreeviewCustom_MeasurementNameSelectedGet(out MStringList names) => Make(N(), names = new MStringList());
        public static Command TreeviewCustom_MeasurementNumericalNameAllGet(out MStringList names) => Make(N(), names = new MStringList());
        public static Command TreeviewCustom_MeasurementPropertiesOrientation(double i, double j, double k, Names objects) => Make(N(), i, j, k, objects);
        public static Command TreeviewCustom_MeasurementPropertiesOrientationGet(out MDbl i, out MDbl j, out MDbl k, string name) => Make(N(), i = new MDbl(), j = new MDbl(), k = new MDbl(), name);
        public static Command TreeviewCustom_MeasurementPropertiesPosition(double x, double y, double z, Names objects) => Make(N(), x, y, z, objects);
        public static Command TreeviewCustom_MeasurementPropertiesPositionGet(out MDbl x, out MDbl y, out MDbl z, string name) => Make(N(), x = new MDbl(), y = new MDbl(), z = new MDbl(), name);
        public static Command TreeviewCustom_MeasurementQualitativeNameAllGet(out MStringList names) => Make(N(), names = new MStringList());
        public static Command TreeviewCustom_MeasurementSelectMeasured() => Make(N());
        public static Command TreeviewCustom_MeasurementSelectUnmeasured() => Make(N());

        public static Command TreeviewFeatureAnglePropertiesSource_FeatureFeature(string feature, string name) => Make(N(), feature, name);
        public static Command TreeviewFeatureAnglePropertiesSource_FeatureFeatureGet(out MString feature, string name) => Make(N(), feature = new MString(), name);
        public static Command TreeviewFeatureAnglePropertiesSource_FeatureReference_Feature(string feature, string name) => Make(N(), feature, name);
        public static Command TreeviewFeatureAnglePropertiesSource_FeatureReference_FeatureGet(out MString feature, string name) => Make(N(), feature = new MString(), name);
        public static Command TreeviewFeatureDistancePropertiesSource_FeatureFeature(string feature, string name) => Make(N(), feature, name);
        public static Command TreeviewFeatureDistancePropertiesSource_FeatureFeatureGet(out MString feature, string name) => Make(N(), feature = new MString(), name);
        public static Command TreeviewFeatureDistancePropertiesSource_FeatureReference_Feature(string feature, string name) => Make(N(), feature, name);
        public static Command TreeviewFeatureDistancePropertiesSource_FeatureReference_FeatureGet(out MString feature, string name) => Make(N(), feature = new MString(), name);
        public static Command TreeviewFeatureGroup(string group, Names objects) => Make(N(), group, objects);
        public static Command TreeviewFeatureNameAllGet(out MStringList names) => Make(N(), names = new MStringList());
        public static Command TreeviewFeatureNameSelectedGet(out MStringList names) => Make(N(), names = new MStringList());
        public static Command TreeviewFeaturePointNameAllGet(out MStringList names) => Make(N(), names = new MStringList());
        public static Command TreeviewFeaturePropertiesDependencySource_ObjectsGet(out MStringList objects, string name) => Make(N(), objects = new MStringList(), name);
        public static Command TreeviewFeaturePropertiesDependencyTypeGet(out MString type, string name) => Make(N(), type = new MString(), name);
        public static Command TreeviewFeaturePropertiesMeasurement_Method(string method, Names objects) => Make(N(), method, objects);
        public static Command TreeviewFeaturePropertiesTypeGet(out MString type, string name) => Make(N(), type = new MString(), name);
        public static Command TreeviewFeatureSelectUnmeasured() => Make(N());
        public static Command TreeviewGaugeFlush_And_GapNameAllGet(out MStringList names) => Make(N(), names = new MStringList());
        public static Command TreeviewGaugeFlush_And_GapPropertiesCross_SectionGet(out MString crossSection, string name) => Make(N(), crossSection = new MString(), name);
        public static Command TreeviewGaugeFlush_And_GapPropertiesHeightGet(out MDbl height, string name) => Make(N(), height = new MDbl(), name);
        public static Command TreeviewGaugeFlush_And_GapPropertiesHeight_VectorGet(out MDbl i, out MDbl j, out MDbl k, string name) => Make(N(), i = new MDbl(), j = new MDbl(), k = new MDbl(), name);
        public static Command TreeviewGaugeFlush_And_GapPropertiesNormalGet(out MDbl i, out MDbl j, out MDbl k, string name) => Make(N(), i = new MDbl(), j = new MDbl(), k = new MDbl(), name);
        public static Command TreeviewGaugeFlush_And_GapPropertiesPositionGet(out MDbl x, out MDbl y, out MDbl z, string name) => Make(N(), x = new MDbl(), y = new MDbl(), z = new MDbl(), name);
        public static Command TreeviewGaugeFlush_And_GapPropertiesTypeGet(out MString type, string name) => Make(N(), type = new MString(), name);
        public static Command TreeviewGaugeFlush_And_GapPropertiesWidthGet(out MDbl width, string name) => Make(N(), width = new MDbl(), name);
        public static Command TreeviewNameExist(string name, out MInt exists) => Make(N(), name, exists = new MInt());

        public static Command TreeviewObjectPropertiesCustom(string property, string value, string name) => Make(N(), property, value, name);
        public static Command TreeviewObjectPropertiesCustomGet(string property, out MString value, string name) => Make(N(), property, value = new MString(), name);
        public static Command TreeviewObjectPropertiesDimensionMeasuredGet(string dimension, ref MDbl value, string name) => Make(N(), dimension, value ?? (value = new MDbl()), name);
        public static Command TreeviewObjectPropertiesDimensionNominal(Names dimensions, double value, Names objects) => Make(N(), dimensions, value, objects);
        public static Command TreeviewObjectPropertiesDimensionNominalGet(string dimension, ref MDbl value, string name) => Make(N(), dimension, value ?? (value = new MDbl()), name);
        public static Command TreeviewObjectPropertiesLayer(string layer, Names objects) => Make(N(), layer, objects);
        public static Command TreeviewObjectPropertiesMacro_Script(string file, Names objects) => Make(N(), file, objects);
        public static Command TreeviewObjectPropertiesMacro_ScriptGet(out MString file, string name) => Make(N(), file = new MString(), name);
        public static Command TreeviewObjectPropertiesMacro_ScriptParameterValue(double index, Names values, Names objects) => Make(N(), index, values, objects);
        public static Command TreeviewObjectPropertiesMeasuredGet(out MString measured, string name) => Make(N(), measured = new MString(), name);
        public static Command TreeviewObjectPropertiesNameGet(out MString name) => Make(N(), name = new MString());
        public static Command TreeviewObjectSelect(Names objects) => Make(N(), objects);
        public static Command TreeviewObjectSelectFrom_Name_Pattern(string pattern) => Make(N(), pattern);
        public static Command TreeviewObjectSelectGet(string name, out MString onOff) => Make(N(), name, onOff = new MString());
        public static Command TreeviewObjectSelectNone() => Make(N());
        public static Command TreeviewObjectSelectPop() => Make(N());
        public static Command TreeviewObjectSelectPush() => Make(N());
        public static Command TreeviewOptionsDisplayLayer_Colors(string onOff) => Make(N(), onOff);
        public static Command TreeviewOptionsDisplayUpdate_Status_When_Update_Deactivated(string onOff) => Make(N(), onOff);
        public static Command TreeviewOptionsDisplayUpdate_Status_When_Update_DeactivatedGet(out MString onOff) => Make(N(), onOff = new MString());

        public static Command TreeviewPrimitiveCirclePropertiesAxis_Orientation(double i, double j, double k, string name) => Make(N(), i, j, k, name);
        public static Command TreeviewPrimitiveCirclePropertiesCenter(double x, double y, double z, string name) => Make(N(), x, y, z, name);
        public static Command TreeviewPrimitiveCirclePropertiesIn_Space_OrientationGet(out MString orientation, string name) => Make(N(), orientation = new MString(), name);
        public static Command TreeviewPrimitiveCirclePropertiesRadius(double radius, string name) => Make(N(), radius, name);
        public static Command TreeviewPrimitiveConePropertiesDistance_From_ApexGet(out MDbl distance, string name) => Make(N(), distance = new MDbl(), name);
        public static Command TreeviewPrimitiveConePropertiesIn_Space_OrientationGet(out MString orientation, string name) => Make(N(), orientation = new MString(), name);
        public static Command TreeviewPrimitiveCylinderPropertiesIn_Space_OrientationGet(out MString orientation, string name) => Make(N(), orientation = new MString(), name);
        public static Command TreeviewPrimitiveEllipsePropertiesIn_Space_OrientationGet(out MString orientation, string name) => Make(N(), orientation = new MString(), name);
        public static Command TreeviewPrimitiveEllipsePropertiesMajor_Axis_OrientationGet(out MDbl i, out MDbl j, out MDbl k, string name) => Make(N(), i = new MDbl(), j = new MDbl(), k = new MDbl(), name);
        public static Command TreeviewPrimitiveLinePropertiesOriginGet(out MDbl x, out MDbl y, out MDbl z, string name) => Make(N(), x = new MDbl(), y = new MDbl(), z = new MDbl(), name);
        public static Command TreeviewPrimitiveNameSelectedGet(out MStringList names) => Make(N(), names = new MStringList());
        public static Command TreeviewPrimitivePolygonPropertiesAxis_OrientationGet(out MDbl i, out MDbl j, out MDbl k, string name) => Make(N(), i = new MDbl(), j = new MDbl(), k = new MDbl(), name);
        public static Command TreeviewPrimitivePolygonPropertiesCenter(double x, double y, double z, string name) => Make(N(), x, y, z, name);
        public static Command TreeviewPrimitivePolygonPropertiesCorner_Radius(double? radius, string name) => Make(N(), radius, name);
        public static Command TreeviewPrimitivePolygonPropertiesCorner_RadiusGet(out MDbl radius, string name) => Make(N(), radius = new MDbl(), name);
        public static Command TreeviewPrimitivePolygonPropertiesIn_Space_OrientationGet(out MString orientation, string name) => Make(N(), orientation = new MString(), name);
        public static Command TreeviewPrimitivePolygonPropertiesLength(double length, string name) => Make(N(), length, name);
        public static Command TreeviewPrimitivePolygonPropertiesLength_OrientationGet(out MDbl i, out MDbl j, out MDbl k, string name) => Make(N(), i = new MDbl(), j = new MDbl(), k = new MDbl(), name);
        public static Command TreeviewPrimitivePolygonPropertiesNb_SidesGet(out MInt sides, string name) => Make(N(), sides = new MInt(), name);
        public static Command TreeviewPrimitivePolygonPropertiesVertex_DirectionGet(out MDbl i, out MDbl j, out MDbl k, string name) => Make(N(), i = new MDbl(), j = new MDbl(), k = new MDbl(), name);
        public static Command TreeviewPrimitivePolygonPropertiesWidth(double width, string name) => Make(N(), width, name);
        public static Command TreeviewPrimitivePolygonPropertiesWidthGet(out MDbl width, string name) => Make(N(), width = new MDbl(), name);
        public static Command TreeviewPrimitiveSelectFrom_Selected_FeaturesMeasured(Names features = null) => Make(N(), features);
        public static Command TreeviewPrimitiveSelectFrom_Selected_FeaturesNominal(Names features = null) => Make(N(), features);
        public static Command TreeviewPrimitiveSlotPropertiesAxis_OrientationGet(out MDbl i, out MDbl j, out MDbl k, string name) => Make(N(), i = new MDbl(), j = new MDbl(), k = new MDbl(), name);
        public static Command TreeviewPrimitiveSlotPropertiesCenter(double x, double y, double z, string name) => Make(N(), x, y, z, name);
        public static Command TreeviewPrimitiveSlotPropertiesIn_Space_OrientationGet(out MString orientation, string name) => Make(N(), orientation = new MString(), name);
        public static Command TreeviewPrimitiveSlotPropertiesLength(double length, string name) => Make(N(), length, name);
        public static Command TreeviewPrimitiveSlotPropertiesLength_OrientationGet(out MDbl i, out MDbl j, out MDbl k, string name) => Make(N(), i = new MDbl(), j = new MDbl(), k = new MDbl(), name);
        public static Command TreeviewPrimitiveSlotPropertiesWidth(double width, string name) => Make(N(), width, name);
        public static Command TreeviewPrimitiveSlotPropertiesWidthGet(out MDbl width, string name) => Make(N(), width = new MDbl(), name);
        public static Command TreeviewPrimitiveSpherePropertiesIn_Space_OrientationGet(out MString orientation, string name) => Make(N(), orientation = new MString(), name);

        public static Command TreeviewReferenceCountGet(out MInt count) => Make(N(), count = new MInt());
        public static Command TreeviewReference_TargetNameAllGet(out MStringList names) => Make(N(), names = new MStringList());
        public static Command TreeviewReference_TargetPointFeaturePropertiesAlignment_Directions(string x, string y, string z, string name) => Make(N(), x, y, z, name);
        public static Command TreeviewReference_TargetPointFeaturePropertiesAlignment_DirectionsGet(out MString x, out MString y, out MString z, string name) => Make(N(), x = new MString(), y = new MString(), z = new MString(), name);
        public static Command TreeviewReference_TargetPointFeaturePropertiesBound_Feature(string feature, string name) => Make(N(), feature, name);
        public static Command TreeviewReference_TargetPointFeaturePropertiesBound_FeatureGet(out MString feature, string name) => Make(N(), feature = new MString(), name);
        public static Command TreeviewReference_TargetPointPropertiesPoint(double x, double y, double z, string name) => Make(N(), x, y, z, name);
        public static Command TreeviewReference_TargetPointPropertiesPointGet(out MDbl x, out MDbl y, out MDbl z, string name) => Make(N(), x = new MDbl(), y = new MDbl(), z = new MDbl(), name);
        public static Command TreeviewReference_TargetPointPropertiesTypeGet(out MString type, string name) => Make(N(), type = new MString(), name);
        public static Command TreeviewReference_TargetPointSurfacePropertiesAlignment_DirectionGet(out MString direction, string name) => Make(N(), direction = new MString(), name);
        public static Command TreeviewReference_TargetPointSurfacePropertiesNormalGet(out MDbl i, out MDbl j, out MDbl k, string name) => Make(N(), i = new MDbl(), j = new MDbl(), k = new MDbl(), name);
        public static Command TreeviewReference_TargetPropertiesDistance_Along_XyzGet(out MDbl distance, string name) => Make(N(), distance = new MDbl(), name);
        public static Command TreeviewReference_TargetPropertiesTolerance(double tolerance, string name) => Make(N(), tolerance, name);
        public static Command TreeviewReference_TargetPropertiesToleranceGet(out MDbl tolerance, string name) => Make(N(), tolerance = new MDbl(), name);
        public static Command TreeviewReference_TargetPropertiesWeight(double weight, string name) => Make(N(), weight, name);
        public static Command TreeviewReference_TargetPropertiesWeightGet(out MDbl weight, string name) => Make(N(), weight = new MDbl(), name);
        public static Command TreeviewRefresh(string onOff) => Make(N(), onOff);

        public static Command WindowRefresh(string display, string treeview, string status) => Make(N(), display, treeview, status);
        public static Command WindowRefreshNow() => Make(N());
    }
}
