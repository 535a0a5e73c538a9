/*
 * Defines every object-level custom property the program uses as a shared ObjectCp instance, built
 * by ObjectCp.Create from a main name and an optional list of further names. These instances are
 * the keys that IPwObject's GetCPVal, SetCPVal and CustomProperties dictionary take. Code
 * therefore reads or writes a property by passing a member such as ObjectCustomProperties.Uuid
 * rather than a string. The entries fall into three runs: names with an IXVIVAN-qualified second
 * name, names without the SYBETRO prefix, and SYBETRO-prefixed names with no second name. Static
 * initializers run in textual order the first time any member is touched, and each getter returns
 * that one instance from then on.
 */
using System.Collections.Generic;

namespace SYBETRO.PW.CustomProperties
{
	public static class ObjectCustomProperties
	{
		/// <summary>
		/// The list passed with the name holds further names for the same property. The Ixvivan
		/// entries each add a second, IXVIVAN-qualified name.
		/// </summary>
		public static ObjectCp IxvivanIndex { get; } = ObjectCp.Create("SYBETRO.INDEX", new List<string>() {"SYBETRO.IXVIVAN.INDEX"});

		public static ObjectCp
			IxvivanSnr { get; } = ObjectCp.Create("SYBETRO.SNR", new List<string>() {"SYBETRO.IXVIVAN.SNR"}); //Sachnummer

		public static ObjectCp IxvivanPostfix { get; } = ObjectCp.Create("SYBETRO.POST_FIX", new List<string>() {"SYBETRO.IXVIVAN.POST_FIX"});

		public static ObjectCp IxvivanGeneralComment { get; } =
			ObjectCp.Create("SYBETRO.KOMMENTAR", new List<string>() {"SYBETRO.IXVIVAN.KOMMENTAR"});

		public static ObjectCp IxvivanFeatureComment { get; } =
			ObjectCp.Create("SYBETRO.MERKMAL_KOMMENTAR", new List<string>() {"SYBETRO.IXVIVAN.MERKMAL_KOMMENTAR"});

		public static ObjectCp IxvivanBereichsKennung { get; } =
			ObjectCp.Create("SYBETRO.BEREICHSKENNUNG", new List<string>() {"SYBETRO.IXVIVAN.BEREICHSKENNUNG"});

		public static ObjectCp IxvivanMessregionsKennung { get; } = ObjectCp.Create("SYBETRO.MESSREGIONSKENNUNG",
			new List<string>() {"SYBETRO.IXVIVAN.MESSREGIONSKENNUNG"});

		/// <summary>
		/// As in the entries above, the second name inserts IXVIVAN after the SYBETRO prefix and
		/// keeps the rest unchanged, leading underscore included. For example,
		/// SYBETRO._INSPECTION_PLAN becomes SYBETRO.IXVIVAN._INSPECTION_PLAN.
		/// </summary>
		public static ObjectCp InspectionPlan { get; } =
			ObjectCp.Create("SYBETRO._INSPECTION_PLAN", new List<string>() {"SYBETRO.IXVIVAN._INSPECTION_PLAN"});

		public static ObjectCp InspectionTask { get; } = ObjectCp.Create("SYBETRO._INSPECTION_TASK",
			new List<string>() {"SYBETRO.IXVIVAN._INSPECTION_TASK"});

		public static ObjectCp PartSingle { get; } =
			ObjectCp.Create("SYBETRO._PART_SINGLE", new List<string>() {"SYBETRO.IXVIVAN._PART_SINGLE"});

		/// <summary>
		/// These names carry no SYBETRO prefix and pass null in place of the list of further names,
		/// so no second name is supplied for them.
		/// </summary>
		public static ObjectCp FunctionCpk { get; } = ObjectCp.Create("FUNCTION_CPK", null);
		public static ObjectCp FunctionBodyinwhite { get; } = ObjectCp.Create("FUNCTION_BODYINWHITE", null);
		public static ObjectCp FunctionAlignment { get; } = ObjectCp.Create("FUNCTION_ALIGNMENT", null);
		public static ObjectCp FunctionInline { get; } = ObjectCp.Create("FUNCTION_INLINE", null);
		public static ObjectCp FunctionProductionrun { get; } = ObjectCp.Create("FUNCTION_PRODUCTIONRUN", null);
		public static ObjectCp FunctionBereich { get; } = ObjectCp.Create("FUNCTION_BEREICH", null);
		public static ObjectCp TouchDirection { get; } = ObjectCp.Create("TOUCH_DIRECTION", null);
		public static ObjectCp GeoObjectDetail { get; } = ObjectCp.Create("GEO_OBJECT_DETAIL", null);
		public static ObjectCp MoveByMaterialThickness { get; } = ObjectCp.Create("MOVE_BY_MATERIAL_THICKNESS", null);
		public static ObjectCp CommentText { get; } = ObjectCp.Create("COMMENT_TEXT", null);
		public static ObjectCp InspectionPlanTemplate { get; } = ObjectCp.Create("INSPECTION_PLAN_TEMPLATE", null);
		public static ObjectCp HistoryDateTime { get; } = ObjectCp.Create("HISTORY_DATE_TIME", null);
		public static ObjectCp ProductionDevice { get; } = ObjectCp.Create("PRODUCTION_DEVICE", null);
		public static ObjectCp ProductionState { get; } = ObjectCp.Create("PRODUCTION_STATE", null);
		public static ObjectCp InspectionGroup { get; } = ObjectCp.Create("INSPECTION_GROUP", null);
		public static ObjectCp ComponentVariant { get; } = ObjectCp.Create("COMPONENT_VARIANT", null);
		public static ObjectCp InspectionOrder { get; } = ObjectCp.Create("INSPECTION_ORDER", null);
		/// <summary>
		/// The two detection entries differ only by their numeric suffix, so they are two separate
		/// properties rather than one property indexed by a number.
		/// </summary>
		public static ObjectCp ActElementDetection1 { get; } = ObjectCp.Create("ACT_ELEMENT_DETECTION_1", null);
		public static ObjectCp ActElementDetection2 { get; } = ObjectCp.Create("ACT_ELEMENT_DETECTION_2", null);


		/// <summary>
		/// These names keep the SYBETRO prefix but, like the group above, carry no second name.
		/// </summary>
		public static ObjectCp Filename { get; } = ObjectCp.Create("SYBETRO.IMPORT_FILE_NAME", null);
		public static ObjectCp Set { get; } = ObjectCp.Create("SYBETRO.SET", null);
		public static ObjectCp NoExport { get; } = ObjectCp.Create("SYBETRO.NO_EXPORT", null);
		public static ObjectCp FunctionalMeasureDesc { get; } = ObjectCp.Create("SYBETRO.FUNCTIONAL_MEASURE_DESC", null);
		public static ObjectCp ToleranceName { get; } = ObjectCp.Create("SYBETRO.TOLERANCE_NAME", null);
		public static ObjectCp MaterialThickness { get; } = ObjectCp.Create("SYBETRO.MATERIAL_THICKNESS", null);
		public static ObjectCp TextGroup { get; } = ObjectCp.Create("SYBETRO.TEXT_GROUP", null);
		public static ObjectCp OprString { get; } = ObjectCp.Create("SYBETRO.OPR", null);
		public static ObjectCp ConnectedSurfacePoint { get; } = ObjectCp.Create("SYBETRO.CONNECTED_SRF_PT", null);
		public static ObjectCp UseSrfm { get; } = ObjectCp.Create("SYBETRO.Use_SRFM", null);
		public static ObjectCp LayerString { get; } = ObjectCp.Create("SYBETRO.LAYER_STRING", null);
		public static ObjectCp OrientationString { get; } = ObjectCp.Create("SYBETRO.ORIENTATION_STRING", null);
		/// <summary>
		/// The member name and the stored name differ: LastUpdateSYBETROVersion is stored under
		/// SYBETRO.VERSION. This object-level property is kept apart from the project-level
		/// SYBETRO.Version in ProjectCustomProperties, which belongs to a different registry.
		/// </summary>
		public static ObjectCp LastUpdateSYBETROVersion { get; } = ObjectCp.Create("SYBETRO.VERSION", null);
		public static ObjectCp LocaAlignGroup { get; } = ObjectCp.Create("SYBETRO.LOCAL_ALIGN_GROUP", null);
		public static ObjectCp RelativeObject { get; } = ObjectCp.Create("SYBETRO.RELATIVE_OBJECT", null);
		public static ObjectCp MeasureStrategy { get; } = ObjectCp.Create("SYBETRO.MEASURE_STRATEGY", null);
		public static ObjectCp Uuid { get; } = ObjectCp.Create("SYBETRO.UUID", null);
		public static ObjectCp InspectionResource { get; } = ObjectCp.Create("SYBETRO.INSPECTION_RESOURCE", null);
		public static ObjectCp InspectionTyp { get; } = ObjectCp.Create("SYBETRO.INSPECTION_TYP", null);
		public static ObjectCp InspectionComment { get; } = ObjectCp.Create("SYBETRO.INSPECTION_COMMENT", null);
	}
}
