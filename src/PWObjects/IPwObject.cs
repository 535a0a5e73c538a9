using System.Collections.Generic;
using SYBETRO.PW.CustomProperties;
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools;
using SYBETRO.Tools.Math;
using MsclEngine;

namespace SYBETRO.PW.PWObjects
{
	/// <summary>
	/// The shared contract for every object this add-on creates, updates and reads back from the
	/// measurement software.
	/// </summary>
	public interface IPwObject
	{
		string Name { get; set; }
		string NameCmd { get; }
		EObject.TYPE GetPwType();
		Command CreateInPw(IStorage storage);
		/// <summary>
		/// When updateNominal is false, the update leaves the nominal values out.
		/// </summary>
		Command UpdateInPw(IStorage storage, bool updateNominal);
		Command CancelUpdate();
		Command OnObjectMarkedForDelete();
		/// <summary>
		/// storage is optional. With null, the object reads without a storage to resolve related
		/// objects from.
		/// </summary>
		bool ReadFromPw(IStorage storage = null);

		bool HasNominal { get; }
		bool HasMeasured { get; }

		/// <summary>
		/// Writes a value to attribute in architecture of SYBETRO.PW. Do not use Query selector syntax, just attribute name (Radius for IPoly).
		/// </summary>
		/// <param name="name">Attribute name.</param>
		/// <param name="value">Value of the attribute.</param>
		bool SetValue(string name, object value);

		/// <summary>
		/// Writes a value to attribute in architecture of SYBETRO.PW. Do not use Query selector syntax, just attribute name (Radius for IPoly).
		/// </summary>
		/// <param name="name">Attribute name.</param>
		/// <param name="value">Value of the attribute.</param>
		bool SetUpperTolerance(string name, object value);

		/// <summary>
		/// Writes a value to attribute in architecture of SYBETRO.PW. Do not use Query selector syntax, just attribute name (Radius for IPoly).
		/// </summary>
		/// <param name="name">Attribute name.</param>
		/// <param name="value">Value of the attribute.</param>
		bool SetLowerTolerance(string name, object value);

		void RegisterDimension(IDimension<double> dimension);
		void RegisterDimension(IDimension3D dimension);

		IEnumerable<IDimension<double>> GetDimensions();
		IEnumerable<IDimension3D> GetDimensions3D();

		void RegisterProperty(IProperty<string> property);
		void RegisterProperty(IProperty<double> property);
		void RegisterProperty(IProperty<int> property);
		void RegisterProperty(IProperty<Vec3D> property);

		IEnumerable<IProperty<Vec3D>> GetProperties3D();
		IEnumerable<IProperty<int>> GetIntProperties();
		IEnumerable<IProperty<double>> GetDoubleProperties();
		IEnumerable<IProperty<string>> GetStringProperties();

		string GetCPVal(ObjectCp type);
		void SetCPVal(ObjectCp type, string value);

		IList<IPwObject> GetEldestSubObjectsRecursive();

		IList<SubObject> SubObjects { get; }
		bool CanBeCompared { get; set; }
		void RegisterSubObject(IPwObject subObject);
		void RegisterSubObject(string subObjectName);

		/// <summary>
		/// Bits from EObjectFlags, which may be combined.
		/// </summary>
		EObjectFlags Flags { get; set; }
		/// <summary>
		/// Indicates whether this features was used in actual alignment.
		/// </summary>
		bool UsedInAlign { get; set; }
		/// <summary>
		/// Indicates if object is selected for operation in GUI. For example, whether is to be exported.
		/// </summary>
		bool IsSelected { get; }

		/// <summary>
		/// Call this when update of custom properties is needed.
		/// </summary>
		/// <param name="cmd">Original command. Those are additional small commands and if they fail, it would be hard to debug.</param>
		void UpdateCustomProperties(Command cmd);

		/// <summary>
		/// The official collection of all custom properties.
		/// Do not use this collection to set values. There is a manager which do it.
		/// </summary>
		IDictionary<ObjectCp, CpValue> CustomProperties { get; }

		IList<string> ActiveDimensionsNames { get; }
		Positioning GetNominalYPositioning();
		bool HasToleranceDefined { get; }

		IStorage StorageBox { get; }
	}

	/// <summary>
	/// Each action has its own bit. The Actions* members below are the sets offered for objects
	/// that are modified, new, or no longer existing.
	/// </summary>
	[System.Flags]
	public enum PwObjAction
	{

		[LocalizedDescription("ObjAction_Ask")]
		Ask = 1 << 0,

		[LocalizedDescription("ObjAction_Skip")]
		Skip = 1 << 1,

		[LocalizedDescription("ObjAction_Update")]
		Update = 1 << 2,

		[LocalizedDescription("ObjAction_UpdateWithoutNom")]
		UpdateWithoutNominal = 1 << 3,

		[LocalizedDescription("ObjAction_Copy")]
		Copy = 1 << 4,

		[LocalizedDescription("ObjAction_UpdateCustomProperties")]
		UpdateOnlyCustomProperties = 1 << 5,

		Create = 1 << 6,

		Delete = 1 << 7,

		/// <summary>
		/// Ask is left out of every offered set.
		/// </summary>
		ActionsForModified = Update | UpdateWithoutNominal | Copy | Skip | UpdateOnlyCustomProperties,
		ActionsForNew = Create | Skip,
		ActionsForNoMoreExisting = Delete | Skip
	}

	public interface IPwObjAlreadyExistsAction
	{
		void ShowActionsForObjects(CPWCreate.ImportObjectActions objActions,
			System.Action<CPWCreate.ImportObjectActions> objectsCreatorAction);
	}

	public interface IStorage
	{
		void AddObject(IPwObject obj);
		IPwObject GetObject(string name);
		PwObjectsFactory ObjectsFactory { get; set; }

		/// <summary>
		/// As the name says, the point is returned without being added to the storage.
		/// </summary>
		IPoint GetOrCreatePointNoAdd(string name);
	}

	/// <summary>
	/// Flags, so a combination such as GtZero with LtZero can describe mixed signs. Undefined is 0
	/// and cannot be tested with HasFlag.
	/// </summary>
	[System.Flags]
	public enum Positioning
	{
		Undefined = 0,
		Zero = 1 << 0,
		GtZero = 1 << 1,
		LtZero = 1 << 2,
		NotProper = 1 << 3
	}
}
