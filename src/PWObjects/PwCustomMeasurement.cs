/*
 * Defines custom measurement objects driven through MsclEngine commands, plus flag helpers for
 * Positioning. The abstract PwCustomMeasurement gives position and orientation attributes whose
 * values are fetched through GetPositionCommand and GetOrientationCommand, sets HasMeasured before
 * a read by looking for its name among the measured custom measurements, and pushes the nominal
 * position and orientation back on update. The two subclasses differ in their create command and
 * their custom value: the qualitative one ignores tolerances and reads a tolerance-zone result
 * once measured, while the numerical one tracks nominal and measured values.
 */
using System;
using System.Linq;

using SYBETRO.Tools;
using SYBETRO.Tools.Math;
using System.Windows.Forms;

using Dim = SYBETRO.PW.PWObjects.Attributes.Dim;
using DimensionTolerance = SYBETRO.PW.PWObjects.Attributes.DimensionTolerance;
using Vec3DProperty = SYBETRO.PW.PWObjects.Attributes.Vec3DProperty;
using DoubleProperty = SYBETRO.PW.PWObjects.Attributes.DoubleProperty;
using EName = SYBETRO.PW.PWObjects.Attributes.EName;

using SYBETRO.Tools.LoggingSystem.DLog;
using System.Runtime.CompilerServices;
using static SYBETRO.PW.PWObjects.Attributes.Vec3DProperty;
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.PW.CustomProperties;


namespace SYBETRO.PW.PWObjects
{
	public static class Positionings
	{
		/// <summary>
		/// True only when both the GtZero and LtZero flags are set.
		/// </summary>
		public static bool HasGtAndLt(this Positioning value) => value.HasFlag(Positioning.GtZero) && value.HasFlag(Positioning.LtZero);

		/// <summary>
		/// Undefined is checked by equality; NotProper counts whenever its flag is among the set
		/// flags.
		/// </summary>
		public static bool UndefinedOrNotProper(this Positioning value) => value == Positioning.Undefined || value.HasFlag(Positioning.NotProper);

		public static bool HasGtZero(this Positioning value) => value.HasFlag(Positioning.GtZero);

		public static bool HasLtZero(this Positioning value) => value.HasFlag(Positioning.LtZero);
	}

	[Serializable]
	public class PwQualitativeCustomMeasurement : PwCustomMeasurement, IQualitativeCustomMeasurement
	{
		/// <summary>
		/// Stays null until a read of a measured object returns a result.
		/// </summary>
		private string _customToleranceZoneResult;
		private SYBETRO.PW.PWObjects.Attributes.Dim _customValue;
		#region Properties
		public override EObject.TYPE GetPwType() => EObject.TYPE.QUALITATIVE_CUSTOM_MEASUREMENT;

		public string CustomToleranceZoneResult => _customToleranceZoneResult;
		#endregion Properties
		#region Methods
		protected override void Init()
		{
			base.Init();
			// The qualitative value is created with the IGNORE_TOLERANCES flag.
			_customValue = new Dim(EName.CUSTOM_VALUE, this, DimFlag.IGNORE_TOLERANCES);
		}
		protected override void ReadFromPwInternal(MsclEngine.Command externalCommand)
		{
			base.ReadFromPwInternal(externalCommand);
			MsclEngine.MString toleranceZoneResult;
			// Only measured objects are queried; if the command fails, the previous result is
			// kept.
			if (this.HasMeasured)
			{
				if (MsclEngine.Command.MeasureControlTestTolerance_Zone_ResultGet("Custom", out toleranceZoneResult, this.Name).Execute(MsclEngine.CommandBase.ExecutionOptions.Default, ""))
				{
					_customToleranceZoneResult = (string)toleranceZoneResult;
				}
			}
		}
		protected override MsclEngine.Command CreateInPwInternal()
		{
			// The object is created from the nominal position and normal components under its own
			// name.
			return MsclEngine.Command.MeasureCustom_MeasurementQualitativeCreateNumerically(Position.Nominal.x, Position.Nominal.y, Position.Nominal.z,
					Normal.Nominal.i, Normal.Nominal.j, Normal.Nominal.k, Name);
		}
		/// <summary>
		/// Returns null for every method.
		/// </summary>
		protected override MsclEngine.Command GetMeasurementMethodCmd(EMeasureMethod method)
		{
			return null;
		}
		#endregion Methods
	}
	[Serializable]
	public class PwNumericalCustomMeasurement : PwCustomMeasurement, INumericalCustomMeasurement
	{
		private SYBETRO.PW.PWObjects.Attributes.Dim _customValue;
		#region Properties
		public override EObject.TYPE GetPwType() => EObject.TYPE.NUMERICAL_CUSTOM_MEASUREMENT;

		public IDimension<double> CustomValue => _customValue;
		#endregion Properties
		#region Methods
		protected override void Init()
		{
			base.Init();
			// The nominal is read as well, and its flags allow that read to fail.
			_customValue = new Dim(EName.CUSTOM_VALUE, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.NOMINAL_READ_COULD_FAIL);
		}

		protected override MsclEngine.Command CreateInPwInternal()
		{
			return MsclEngine.Command.MeasureCustom_MeasurementNumericalCreateNumerically(Position.Nominal.x, Position.Nominal.y, Position.Nominal.z,
					Normal.Nominal.i, Normal.Nominal.j, Normal.Nominal.k, Name);
		}
		protected override MsclEngine.Command GetMeasurementMethodCmd(EMeasureMethod method)
		{
			return null;
		}
		#endregion
	}
	[Serializable]
	public abstract class PwCustomMeasurement : PwObjectBase, ICustomMeasurement
	{
		private SYBETRO.PW.PWObjects.Attributes.Vec3DProperty _position;
		private SYBETRO.PW.PWObjects.Attributes.Vec3DProperty _orientation;
		#region Properties

		/// <summary>
		/// See <see cref="IPwObject.HasNominal"/>
		/// </summary>
		public override bool HasNominal { get; protected set; } = true;

		/// <summary>
		/// See <see cref="IPwObject.HasMeasured"/>
		/// </summary>
		public override bool HasMeasured { get; protected set; } = true;
		#endregion Properties
		#region Methods
		/// <summary>
		/// The attributes get their values through the command callbacks below, which read them by
		/// the object's Name.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			_position = new Vec3DProperty(this, "Custom measurement Position", GetPositionCommand);
			_orientation = new Vec3DProperty(this, "Custom measurement Orientation", GetOrientationCommand);
		}

		/// <summary>
		/// The selection is pushed first and popped last, so the tree selection in place before the
		/// query is restored after it.
		/// </summary>
		protected override bool PreReadFromPw(IStorage storage = null)
		{
			if (!base.PreReadFromPw(storage))
			{
				return false;
			}

			MsclEngine.MStringList measured;
			MsclEngine.CommandBase cmd;
			cmd = MsclEngine.Command.TreeviewObjectSelectPush();
			cmd.Append(MsclEngine.Command.TreeviewObjectSelectNone());
			cmd.Append(MsclEngine.Command.TreeviewCustom_MeasurementSelectMeasured());
			cmd.Append(MsclEngine.Command.TreeviewCustom_MeasurementNameSelectedGet(out measured));
			cmd.Append(MsclEngine.Command.TreeviewObjectSelectPop());
			// If the command fails, HasMeasured keeps its previous value (true by default), and
			// the read still goes on.
			if (cmd.Execute(MsclEngine.CommandBase.ExecutionOptions.Default, ""))
			{
				if (measured.Value.Contains(Name))
				{
					HasMeasured = true;
				}
				else
				{
					HasMeasured = false;
				}
			}
			return true;
		}
		/// <summary>
		/// Y positioning is derived from the nominal position.
		/// </summary>
		public override Positioning GetNominalYPositioning()
		{
			return GetPositioning(Position.Nominal.y);
		}
		/// <summary>
		/// Position and orientation are chained into one command addressed to this object's name.
		/// </summary>
		protected override MsclEngine.Command UpdateInPwInternal()
		{
			return MsclEngine.Command.TreeviewCustom_MeasurementPropertiesPosition(Position.Nominal.x, Position.Nominal.y, Position.Nominal.z, new string[] { Name })
			.Append(MsclEngine.Command.TreeviewCustom_MeasurementPropertiesOrientation(Normal.Nominal.i, Normal.Nominal.j, Normal.Nominal.k, new string[] { Name }));
		}
		#endregion Methods
		#region Events
		/// <summary>
		/// The nominal argument is ignored, so nominal and measured reads use the same command.
		/// </summary>
		public MsclEngine.Command GetOrientationCommand(bool nominal, out MsclEngine.MDbl i, out MsclEngine.MDbl j, out MsclEngine.MDbl k)
		{
			return MsclEngine.Command.TreeviewCustom_MeasurementPropertiesOrientationGet(out i, out j, out k, Name);
		}

		public MsclEngine.Command GetPositionCommand(bool nominal, out MsclEngine.MDbl x, out MsclEngine.MDbl y, out MsclEngine.MDbl z)
		{
			return MsclEngine.Command.TreeviewCustom_MeasurementPropertiesPositionGet(out x, out y, out z, Name);
		}
		#endregion Events

		#region Properties
		/// <summary>
		/// Normal is backed by the orientation attribute.
		/// </summary>
		public virtual IAttribute<Vec3D> Normal => _orientation;

		public virtual IAttribute<Vec3D> Position => _position;
		#endregion Properties
	}

}
