/*
 * Keeps named tolerances and named groups of them, applies them to measurement objects, and can
 * rebuild groups from the tolerances the objects already carry. AddTolerance and AddToleranceGroup
 * fill two name-keyed lists. SetTolerances first resolves each group's member names into tolerance
 * instances, then reads each chosen object's tolerance-name property and writes each matching
 * tolerance's bounds into the dimension picked by its type. RefreshTolerancesFromObjects runs the
 * other way: it collects each object's proper tolerances into a group, reuses an equal group from
 * TolGroups or names a new one, and writes the chosen name back to the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SYBETRO.Tools;
using SYBETRO.Tools.LoggingSystem.DLog;
using SYBETRO.PW.PWObjects.Attributes;
using static SYBETRO.PW.PWObjects.CsvTolerances;
using System.Collections;
using SYBETRO.PW.CustomProperties;

namespace SYBETRO.PW.PWObjects
{
	/// <summary>
	/// ToleranceGroup class from csv
	/// </summary>
	[Serializable]
	[System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
	public class CsvToleranceGroup
	{
		#region Fields
		public string Name = null;
		public string[] TolNames { get; private set; }
		public readonly List<CsvTolerance> Tols = new List<CsvTolerance>();
		#endregion Fields

		#region Constructors
		/// <summary>
		/// Tols stays empty until PrepareTolerances resolves these names against the defined
		/// tolerances.
		/// </summary>
		public CsvToleranceGroup(string[] namesArray) => TolNames = namesArray;

		/// <summary>
		/// The given list itself becomes Tols and TolNames stays null, so groups built this way
		/// carry only resolved tolerances.
		/// </summary>
		public CsvToleranceGroup(List<CsvTolerance> tolerancesArray) => Tols = tolerancesArray;
		#endregion Constructors

		#region Properties
		/// <summary>
		/// Counts resolved tolerances, not TolNames, so a group whose names are not yet resolved
		/// has length 0.
		/// </summary>
		public int Length => Tols.Count;
		#endregion Properties

		#region Overrides
		/// <summary>
		/// Compares groups regardless of order: the counts must match and each of the other group's
		/// tolerances must be found here by CsvTolerance.Equals.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (obj == this)
			{
				return true;
			}

			CsvToleranceGroup castObj = (CsvToleranceGroup)obj;

			return castObj.Length == Length && castObj.Tols.All(o => Tols.Contains(o));
		}


		/// <summary>
		/// A plain sum does not depend on order, which keeps it in step with Equals; for example
		/// two tolerances hashing to 5 and 7 give 2 * 17 + 12 = 46. TolGroups relies on this as a
		/// dictionary key.
		/// </summary>
		public override int GetHashCode()
		{
			int sum = 0;
			Tols.ForEach(t => sum += t.GetHashCode());
			return Tols.Count * 17 + sum;
		}
		#endregion Overrides

		#region Private
		private string DebuggerDisplay => $"Name:{Name}";
		#endregion Private
	}

	/// <summary>
	/// Tolerance class from csv
	/// </summary>
	[Serializable]
	[System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
	public class CsvTolerance
	{
		#region Fields
		/// <summary>
		/// Allowed difference handed to SYBETROMath.IsInTolerance when Equals compares the bounds.
		/// </summary>
		private const double TolDelta = 0.000_000_1;

		public string Name;
		/// <summary>
		/// Set only by TryAddTolerance. Equals ignores it and the copy constructor does not copy
		/// it.
		/// </summary>
		public PWObjects.Attributes.EName TolName;

		public readonly int TolType;
		public readonly double Upper;
		public readonly double Lower;
		#endregion Fields

		#region Constructors
		/// <summary>
		/// The default type of -1 is the same value ConvDimToTolType returns for an unsupported
		/// dimension.
		/// </summary>
		public CsvTolerance(int tolType = -1, double lower = 0, double upper = 0)
		{
			TolType = tolType;
			Lower = lower;
			Upper = upper;
		}

		/// <summary>
		/// Copies Name, type and both bounds, but not TolName.
		/// </summary>
		public CsvTolerance(CsvTolerance t)
		{
			this.Name = t.Name;
			this.TolType = t.TolType;
			this.Upper = t.Upper;
			this.Lower = t.Lower;
		}
		#endregion Constructors

		#region Overrides
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (obj == this)
			{
				return true;
			}

			CsvTolerance castObj = (CsvTolerance)obj;

			// Name and TolName play no part, so two differently named tolerances with the same
			// type and bounds are equal; this is what lets RefreshTolerancesFromObjects share one
			// group between objects.
			return TolType == castObj.TolType && SYBETROMath.IsInTolerance(castObj.Lower, Lower, TolDelta) && SYBETROMath.IsInTolerance(castObj.Upper, Upper, TolDelta);
		}

		/// <summary>
		/// Bounds are rounded to six decimals before hashing, so that bounds differing only beyond
		/// that produce the same hash.
		/// </summary>
		public override int GetHashCode() => TolType * 13 + Math.Round(Lower, 6).GetHashCode() + Math.Round(Upper, 6).GetHashCode();

		#endregion Overrides

		#region Private
		private string DebuggerDisplay => $"Name:{Name}, Type:{TolType}, LT:{Lower}, UT:{Upper}";
		#endregion Private
	}

	/// <summary>
	/// Class for loading tolerances from csv to DMU measurands
	/// </summary>
	[Serializable]
	public class CsvTolerances
	{
		#region Fields
		private static readonly Logger Log = SYBETRO.Tools.LoggingSystem.DLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Keyed with the default string comparer, so these lookups are not the case-insensitive
		/// matches used in RefreshTolerancesFromObjects.
		/// </summary>
		private SortedList<string, CsvToleranceGroup> ToleranceGroups = new SortedList<string, CsvToleranceGroup>();
		private SortedList<string, CsvTolerance> Tolerances = new SortedList<string, CsvTolerance>();

		/// <summary>
		/// Key and value are the same instance, so the dictionary works as a set keyed by tolerance
		/// content that hands back the stored, already named group.
		/// </summary>
		public Dictionary<CsvToleranceGroup, CsvToleranceGroup> TolGroups = new Dictionary<CsvToleranceGroup, CsvToleranceGroup>(); // tags and tolerances
		#endregion Fields

		#region Public
		/// <summary>
		/// A null file_name selects every object; otherwise an object is selected when its filename
		/// property is empty or matches ignoring case.
		/// </summary>
		public void SetTolerances(string file_name, CD3DClass data)
		{
			// Must run before the loop, because groups added by name have no resolved tolerances
			// until this step.
			PrepareTolerances();
			foreach (IPwObject io in data.PwObjects)
			{
				if (file_name == null || string.IsNullOrEmpty(io.GetCPVal(ObjectCustomProperties.Filename)) || io.GetCPVal(ObjectCustomProperties.Filename).Equals(file_name, StringComparison.InvariantCultureIgnoreCase))
				{
					SetObjectsTolerances(io);
				}
			}
		}

		/// <summary>
		/// Appends each resolved tolerance in TolNames order; a name with no defined tolerance
		/// raises an assertion and is skipped.
		/// </summary>
		private void PrepareTolerances()
		{
			// refresh tolerance groups
			foreach (var tg in ToleranceGroups)
			{
				// assign existing tolerances
				foreach (var name in tg.Value.TolNames)
				{
					if (Tolerances.TryGetValue(name, out CsvTolerance tol))
					{
						tg.Value.Tols.Add(tol);
					}
					else
					{
						// Group has undefined tolerance name
						SYBETROTools.Assert(false, $"Cannot find tolerance '{name}' for group '{tg.Value.Name}'.");
					}
				}
			}
		}

		/// <summary>
		/// The first definition of a name wins; a later call with the same name is ignored.
		/// </summary>
		public void AddTolerance(string name, int type, double lower, double upper)
		{
			var t = new CsvTolerance(type, lower, upper);
			t.Name = name;
			if (Tolerances.ContainsKey(t.Name))
			{
				return;
			}

			Tolerances.Add(t.Name, t);
		}

		/// <summary>
		/// The first group registered under a name wins; later ones with the same name are ignored.
		/// </summary>
		public void AddToleranceGroup(string name, string[] namesArray)
		{
			var tg = new CsvToleranceGroup(namesArray);
			tg.Name = name;
			if (ToleranceGroups.ContainsKey(tg.Name))
			{
				return;
			}

			ToleranceGroups.Add(tg.Name, tg);
		}

		public void RefreshTolerancesFromObjects(CD3DClass storage)
		{
			// TolGroups is rebuilt from scratch on each call; i counts only newly created groups
			// and numbers the automatic names.
			TolGroups.Clear();

			int i = 0;
			foreach (IPwObject obj in storage.PwObjects)
			{
				try
				{
					// The name already stored on the object is preferred for the new group and its
					// tolerances.
					var tolName = obj.GetCPVal(ObjectCustomProperties.ToleranceName);

					// get obj's tolerance tags
					List<CsvTolerance> tols = new List<CsvTolerance>();
					// TryAddTolerance adds to tols and dims together or not at all, so dims[k] is
					// the dimension of tols[k]; the naming loop below depends on this.
					List<IDimension<double>> dims = new List<IDimension<double>>(); // keep track of the used dimensions
					foreach (var dim in obj.GetDimensions3D())
					{
						TryAddTolerance(tols, dims, dim.X);
						TryAddTolerance(tols, dims, dim.Y);
						TryAddTolerance(tols, dims, dim.Z);
					}
					foreach (var distance in obj.GetDimensions())
					{
						TryAddTolerance(tols, dims, distance);
					}

					// tols can be empty if no tols for object or some tol error occurred.
					if (tols.Count > 0)
					{
						var newGroup = new CsvToleranceGroup(tols);
						// Lookup uses the group's content equality, so an object whose tolerances
						// match an earlier object's reuses that group.
						if (!TolGroups.ContainsKey(newGroup))
						{
							// check if a tolerance group of this name already exists - then an automatic name is assigned
							var groupNameTaken = TolGroups.FirstOrDefault(tg => tg.Value.Name.Equals(tolName, StringComparison.InvariantCultureIgnoreCase)).Value != null;
							bool useAutoName = groupNameTaken || string.IsNullOrWhiteSpace(tolName);

							// name group - AUTOTG_n if TG is new or the name already exists in dict
							newGroup.Name = useAutoName ? $"AUTOTG_{i.ToString()}" : tolName;

							// Applies only to single-tolerance groups and checks whether an
							// existing single-tolerance group holds a tolerance named exactly
							// tolName.
							bool tolNameTaken = newGroup.Length == 1 && TolGroups.Any(tg => tg.Value.Length == 1 && tg.Value.Tols.Any(t => t.Name.Equals(tolName, StringComparison.InvariantCultureIgnoreCase)));
							int tolIndex = 0;
							foreach (var t in newGroup.Tols)
							{
								// The suffix comes from the matching dimension: tolName HOLE1 with
								// a DIAMETER dimension gives HOLE1_DIA, and an automatic name with
								// i = 3 and X gives AUTOTOL_3_X.
								t.Name = (useAutoName || tolNameTaken) ? $"AUTOTOL_{i.ToString()}{DimToPostfix(dims[tolIndex].Name[0])}" : tolName + DimToPostfix(dims[tolIndex].Name[0]);
								tolIndex++;
							}

							TolGroups[newGroup] = newGroup;
							i++;
						}
						else
						{
							// Swaps in the stored instance so that the names given when it was
							// first created are the ones used.
							newGroup = TolGroups[newGroup];
						}

						// A single-tolerance group is referred to by its tolerance's name; a
						// larger group is referred to by the group name.
						if (newGroup.Length == 1)
						{
							(obj as PwObjectBase).SetCPVal(ObjectCustomProperties.ToleranceName, newGroup.Tols[0].Name);
						}
						else
						{
							(obj as PwObjectBase).SetCPVal(ObjectCustomProperties.ToleranceName, newGroup.Name);
						}
					}
				}
				catch(Exception ex)
				{
					// A failure on one object raises an assertion and the loop goes on with the
					// next object.
					SYBETROTools.Assert(false, $"Could not refresh tolerances from object: {obj.Name}\n{ex}");
				}
			}
		}

		/// <summary>
		/// WIDTH and TAPER_ANGLE_1 share the diameter type; SetObjectsTolerances later picks the
		/// real dimension from the object's interfaces. Unlisted names give -1.
		/// </summary>
		private static int ConvDimToTolType(PWObjects.Attributes.EName name)
		{
			switch (name)
			{
				case PWObjects.Attributes.EName.X:
				case PWObjects.Attributes.EName.SURFACE_POINT_X:
				case PWObjects.Attributes.EName.CENTROID_X:
				case PWObjects.Attributes.EName.EDGE_POINT_X:
					return (int)PWCSV.EquationOp.TolTypeX;
				case PWObjects.Attributes.EName.Y:
				case PWObjects.Attributes.EName.SURFACE_POINT_Y:
				case PWObjects.Attributes.EName.CENTROID_Y:
				case PWObjects.Attributes.EName.EDGE_POINT_Y:
					return (int)PWCSV.EquationOp.TolTypeY;
				case PWObjects.Attributes.EName.Z:
				case PWObjects.Attributes.EName.SURFACE_POINT_Z:
				case PWObjects.Attributes.EName.CENTROID_Z:
				case PWObjects.Attributes.EName.EDGE_POINT_Z:
					return (int)PWCSV.EquationOp.TolTypeZ;
				case PWObjects.Attributes.EName.DIST_3D:
					return (int)PWCSV.EquationOp.TolTypeSurfaceDistance;
				case PWObjects.Attributes.EName.DIAMETER:
				case PWObjects.Attributes.EName.TAPER_ANGLE_1:
				case PWObjects.Attributes.EName.WIDTH: // width is cone diameter
					return (int)PWCSV.EquationOp.TolTypeDiameter;
				case PWObjects.Attributes.EName.LENGTH:
					return (int)PWCSV.EquationOp.TolTypeLength;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Unlike the type mapping, this keeps diameter, width and angle apart; unlisted names give
		/// an empty suffix.
		/// </summary>
		private static string DimToPostfix(PWObjects.Attributes.EName name)
		{
			switch (name)
			{
				case PWObjects.Attributes.EName.X:
				case PWObjects.Attributes.EName.SURFACE_POINT_X:
				case PWObjects.Attributes.EName.CENTROID_X:
				case PWObjects.Attributes.EName.EDGE_POINT_X:
					return "_X";
				case PWObjects.Attributes.EName.Y:
				case PWObjects.Attributes.EName.SURFACE_POINT_Y:
				case PWObjects.Attributes.EName.CENTROID_Y:
				case PWObjects.Attributes.EName.EDGE_POINT_Y:
					return "_Y";
				case PWObjects.Attributes.EName.Z:
				case PWObjects.Attributes.EName.SURFACE_POINT_Z:
				case PWObjects.Attributes.EName.CENTROID_Z:
				case PWObjects.Attributes.EName.EDGE_POINT_Z:
					return "_Z";
				case PWObjects.Attributes.EName.DIST_3D:
					return "_P";
				case PWObjects.Attributes.EName.DIAMETER:
					return "_DIA";
				case PWObjects.Attributes.EName.WIDTH:
					return "_WDT";
				case PWObjects.Attributes.EName.TAPER_ANGLE_1:
					return "_ANG";
				case PWObjects.Attributes.EName.LENGTH:
					return "_LEN";
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Uses only the first entry of the dimension's Name. It skips dimensions named NONE,
		/// tolerances that are not proper, and names with no tolerance type.
		/// </summary>
		private static void TryAddTolerance(List<CsvTolerance> tols /* out */, List<IDimension<double>> dims /* out */, IDimension<double> d)
		{
			if (d.Name[0] == PWObjects.Attributes.EName.NONE || !d.Tolerance.IsProper())
			{
				return;
			}

			int tolType = ConvDimToTolType(d.Name[0]);
			if (tolType == -1)
			{
				return;
			}

			tols.Add(new CsvTolerance(tolType, d.Tolerance.Lower, d.Tolerance.Upper) { TolName = d.Name[0] });
			dims.Add(d);
		}
		#endregion Public

		#region Private
		/// <summary>
		/// The name is looked up as a group first and then as a single tolerance; a blank or
		/// unknown name leaves the object unchanged.
		/// </summary>
		private void SetObjectsTolerances(IPwObject obj)
		{
			try
			{
				var tolName = obj.GetCPVal(ObjectCustomProperties.ToleranceName);
				if (string.IsNullOrWhiteSpace(tolName))
				{
					// empty tolerance name
					return;
				}

				CsvToleranceGroup toleranceGroup;
				if (!ToleranceGroups.TryGetValue(tolName, out toleranceGroup))
				{
					// false might indicate that the name is point to a single CsvTolerance - not a group of tolerances
					if (!Tolerances.TryGetValue(tolName, out CsvTolerance DC))
					{
						return;
					}

					// A lone tolerance is wrapped in a temporary group so that the loop below
					// handles both cases the same way.
					toleranceGroup = new CsvToleranceGroup(new List<CsvTolerance>() { DC });
					toleranceGroup.Tols.Add(DC);
				}

				for (int i = 0; i < toleranceGroup.Tols.Count; i++)
				{
					var DC = toleranceGroup.Tols[i];
					switch (DC.TolType)
					{
						case (int)PWCSV.EquationOp.TolTypeDistance3D:
						case (int)PWCSV.EquationOp.TolTypePoint:
							SetTolDistance3D(obj as IDistance3dObject, DC);
							break;
						// A surface-distance tolerance sets both the 3D distance and the surface
						// or edge distance.
						case (int)PWCSV.EquationOp.TolTypeSurfaceDistance:
							{
								SetTolDistance3D(obj as IDistance3dObject, DC); // distance 3d is also set
								SetTolSurfaceDistance(obj, DC);
								break;
							}
						case (int)PWCSV.EquationOp.TolTypeDiameter:
							{
								// The first matching interface decides: diameter feature, then
								// rectangle width, then cone angle, then distance.
								if (obj is IDiameterFeature)
								{
									SetDiameterTolerance(obj as IDiameterFeature, DC);
								}
								else if (obj is IRectangle)
								{
									SetWidthTolerance(obj as IRectangle, DC);
								}
								else if (obj is ICone)
								{
									SetAngleTolerance(obj as ICone, DC);
								}
								else if (obj is IDistance)
								{
									SetDistanceTolerance(obj as IDistance, DC);
								}
								break;
							}
						case (int)PWCSV.EquationOp.TolTypeX:
							SetXTolerance(obj, DC);
							break;
						case (int)PWCSV.EquationOp.TolTypeY:
							SetYTolerance(obj, DC);
							break;
						case (int)PWCSV.EquationOp.TolTypeZ:
							SetZTolerance(obj, DC);
							break;
						case (int)PWCSV.EquationOp.TolTypeLength:
							SetLengthTolerance(obj as IRectangle, DC);
							break;
						default:
							break;
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and not rethrown, so one bad object does not stop
				// SetTolerances.
				Log.Error($"Error while reading Tolerances of '{obj?.Name}'", ex);
			}
		}

		/// <summary>
		/// A null rect means the object is not a rectangle, and nothing is set.
		/// </summary>
		static private void SetLengthTolerance(IRectangle rect, CsvTolerance TolDC)
		{
			if (rect == null)
			{
				return;
			}

			rect.Length.Tolerance = new DimensionTolerance(TolDC.Lower, TolDC.Upper);
		}

		/// <summary>
		/// A position object takes the Z bounds on its position tolerance; failing that, a distance
		/// object takes them on its distance tolerance.
		/// </summary>
		static private void SetZTolerance(IPwObject obj, CsvTolerance TolDC)
		{
			if (obj is IPositionObject posObj)
			{
				posObj.Position.Tolerance.Lower.z = TolDC.Lower;
				posObj.Position.Tolerance.Upper.z = TolDC.Upper;
			}
			else if (obj is IDistance distObj)
			{
				distObj.Distance.Tolerance.Lower.z = TolDC.Lower;
				distObj.Distance.Tolerance.Upper.z = TolDC.Upper;
			}
		}

		static private void SetYTolerance(IPwObject obj, CsvTolerance TolDC)
		{
			if (obj is IPositionObject posObj)
			{
				posObj.Position.Tolerance.Lower.y = TolDC.Lower;
				posObj.Position.Tolerance.Upper.y = TolDC.Upper;
			}
			else if (obj is IDistance distObj)
			{
				distObj.Distance.Tolerance.Lower.y = TolDC.Lower;
				distObj.Distance.Tolerance.Upper.y = TolDC.Upper;
			}
		}

		static private void SetXTolerance(IPwObject obj, CsvTolerance TolDC)
		{
			if (obj is IPositionObject posObj)
			{
				posObj.Position.Tolerance.Lower.x = TolDC.Lower;
				posObj.Position.Tolerance.Upper.x = TolDC.Upper;
			}
			else if (obj is IDistance distObj)
			{
				distObj.Distance.Tolerance.Lower.x = TolDC.Lower;
				distObj.Distance.Tolerance.Upper.x = TolDC.Upper;
			}
		}

		/// <summary>
		/// Has no null check; it is only called after obj has been tested as IDistance.
		/// </summary>
		static private void SetDistanceTolerance(IDistance obj, CsvTolerance TolDC)
		{
			obj.Distance3D.Tolerance.Lower = TolDC.Lower;
			obj.Distance3D.Tolerance.Upper = TolDC.Upper;
		}

		static private void SetAngleTolerance(ICone cone, CsvTolerance TolDC)
		{
			if (cone == null)
			{
				return;
			}

			cone.NarrowAngle.Tolerance = new DimensionTolerance(TolDC.Lower, TolDC.Upper);
		}

		static private void SetWidthTolerance(IRectangle rect, CsvTolerance TolDC)
		{
			if (rect == null)
			{
				return;
			}

			rect.Width.Tolerance = new DimensionTolerance(TolDC.Lower, TolDC.Upper);
		}

		static private void SetDiameterTolerance(IDiameterFeature diam_feature, CsvTolerance TolDC)
		{
			if (diam_feature == null)
			{
				return;
			}

			diam_feature.Diameter.Tolerance = new DimensionTolerance(TolDC.Lower, TolDC.Upper);
		}

		/// <summary>
		/// An object that implements both interfaces gets both tolerances set.
		/// </summary>
		static private void SetTolSurfaceDistance(IPwObject obj, CsvTolerance TolDC)
		{
			if (obj is IComparisonPoint compPoint)
			{
				compPoint.SurfaceDistance.Tolerance = new DimensionTolerance(TolDC.Lower, TolDC.Upper);
			}

			if (obj is ITrimPoint trimPoint)
			{
				trimPoint.EdgeDistance.Tolerance = new DimensionTolerance(TolDC.Lower, TolDC.Upper);
			}
		}

		static private void SetTolDistance3D(IDistance3dObject obj, CsvTolerance TolDC)
		{
			if (obj == null)
			{
				return;
			}

			obj.Distance3D.Tolerance = new DimensionTolerance(TolDC.Lower, TolDC.Upper);
		}
		#endregion Private
	}
}
