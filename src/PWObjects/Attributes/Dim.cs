/*
 * Holds one dimension's nominal, measured and lower/upper tolerance values for a parent object,
 * and builds the host command batches that read or write them. GetReadCmd first resets every value
 * through Init. It then appends nominal, measured and tolerance-limit getters for each name into
 * one Command and hands the resulting MDbl handles to AppendEventHandlers, so values are stored
 * when the batch runs. GetWriteCmd appends tolerance writes and records the written names in the
 * parent's ActiveDimensionsNames. GetCommand later consults that list to decide whether tolerance
 * limits are read. Refresh pushes the current values to EventDimensionChanged subscribers.
 */
using SYBETRO.Tools;

using MsclEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace SYBETRO.PW.PWObjects.Attributes
{

  [Serializable]
  public abstract class DimBase<T> : IDimension<T>
  {
    #region Make events visible
    /// <summary>
    /// Raised only by Refresh; the value-changed handlers in Dim update properties without raising
    /// it.
    /// </summary>
    public event DimensionChangedEventHandler<T> EventDimensionChanged;
    #endregion Make events visible

    public abstract T Nominal { get; set; }
    public abstract T Measured { get; set; }

    public abstract bool IsProper(PrimitiveState state);
    /// <summary>
    /// Dereferenced without a null check by GetCommand and WriteTolerances, so it must be set
    /// before GetReadCmd or GetWriteCmd is called.
    /// </summary>
    protected IPwObject Parent { get; set; }

    /// <summary>
    /// Selects which reads GetCommand builds and whether tolerances are skipped or allowed to fail.
    /// </summary>
    public DimFlag Flags { get; set; } = DimFlag.DEFAULT;

    public abstract DimensionToleranceBase<T> Tolerance { get; set; }


    protected DimBase(DimFlag flags = DimFlag.DEFAULT)
    {
      Flags = flags;
    }

    protected DimBase(IPwObject parent, DimFlag flags = DimFlag.DEFAULT)
    {
      Parent = parent;
      Flags = flags;
    }

    /// <summary>
    /// Called at the start of GetReadCmd so that values never filled by the read can be told apart
    /// from read ones.
    /// </summary>
    internal abstract void Init();

    private IEnumerable<string> WriteTolerances(Command externCmd)
    {
      return WriteTolerancesTo(externCmd, Parent.Name);
    }

    protected abstract IEnumerable<string> WriteTolerancesTo(Command externCmd, string objectName);

    /// <summary>
    /// One entry per name, filled by GetCommand; Nom and Meas stay null when not requested, while
    /// LTol and UTol are always created.
    /// </summary>
    protected struct SDimensionWrapper
    {
      public MDbl Nom;
      public MDbl Meas;
      public MDbl LTol;
      public MDbl UTol;
    }
    public Command GetReadCmd()
    {
      Init();

      var cmd = new Command();
      // Entries are stored in the same order as Name, so AppendEventHandlers can pair each one
      // with its name by index.
      SDimensionWrapper[] res = new SDimensionWrapper[Name.Length];

      int c = 0;
      foreach (EName name in Name)
      {
        GetCommand(cmd, name.ToPwName(), name.ToPwCommandProperName(), out MDbl nom, out MDbl meas, out MDbl ltol, out MDbl utol);
        res[c++] = new SDimensionWrapper() { Nom = nom, Meas = meas, LTol = ltol, UTol = utol };
      }

      // Handlers are attached before the command executes, so the MDbl values arriving during
      // execution reach the properties.
      AppendEventHandlers(res);
      return cmd;
    }

    protected abstract void AppendEventHandlers(SDimensionWrapper[] dim);

    public Command GetWriteCmd()
    {
      var cmd = new Command();
      var tolNames = WriteTolerances(cmd);

      // WriteTolerancesTo returns null when nothing was written, leaving the active list
      // unchanged.
      if (tolNames != null)
      {
        foreach (var n in tolNames)
        {
          Parent.ActiveDimensionsNames.Add(n);
        }
      }

      return cmd;
    }

    public abstract EName[] Name { get; set; }

    public void Refresh()
    {
      if (EventDimensionChanged != null)
      {
        var args = new DimensionChangedEventArgs<T>(Nominal, Measured, Tolerance.Lower, Tolerance.Upper);
        EventDimensionChanged(args);
      }
    }

    /// <summary>
    /// Appends the getters for one dimension name to externCmd and returns the MDbl holders they
    /// will fill; nominal and measured are requested only when both the parent and Flags allow
    /// them.
    /// </summary>
    private void GetCommand(Command externCmd, string name, string tolNameCommand, out MDbl nomVal, out MDbl measVal, out MDbl lowerTol, out MDbl upperTol)
    {
      nomVal = null;
      measVal = null;
      lowerTol = null;
      upperTol = null;

      // -------------------------------------------------
      // Номинал или значение
      // -------------------------------------------------
      if (Parent.HasNominal && Flags.HasFlag(DimFlag.NOMINAL))
      {
        var t = Command.TreeviewObjectPropertiesDimensionNominalGet(name, ref nomVal, Parent.Name);
        // Turns off advanced error checking for this getter only, so a failing nominal read does
        // not fail the batch.
        if (Flags.HasFlag(DimFlag.NOMINAL_READ_COULD_FAIL))
          t.DisableAdvancedErrorChecking = true;
        externCmd.Append(t);
      }

      // -------------------------------------------------
      // Измеренное значение
      // -------------------------------------------------
      if (Parent.HasMeasured && Flags.HasFlag(DimFlag.MEASURED))
      {
        var t = Command.TreeviewObjectPropertiesDimensionMeasuredGet(name, ref measVal, Parent.Name);
        if (Flags.HasFlag(DimFlag.MEASURED_READ_COULD_FAIL))
          t.DisableAdvancedErrorChecking = true;
        externCmd.Append(t);
      }

      // -------------------------------------------------
      // Tolerances
      // -------------------------------------------------
      lowerTol = new MDbl();
      upperTol = new MDbl();
      if (Flags.HasFlag(DimFlag.IGNORE_TOLERANCES))
        return;

      // An unparsable or empty stored version leaves oldVersion false and takes the else branch.
      string lastVersion = Parent.GetCPVal(CustomProperties.ObjectCustomProperties.LastUpdateSYBETROVersion);
      var oldVersion = false;
      if (Version.TryParse(lastVersion, out var version))
      {
        oldVersion = version.IsOlder(Const.DimensionsExportVersion);
      }
      MDbl innerUpperTol = null;
      MDbl innerLowerTol = null;
      // On full export or older objects, a Dimensional control is added just to read its limits
      // and is removed again unless it is one of the parent's active dimensions.
      if (CPWMeasure.ExportAllDimensions || oldVersion)
      {
        externCmd.Append(Command.MeasureControlAdd("Dimensional", name, out MString _, new List<string> { Parent.Name }));

        // Limits arrive in upper, inner upper, inner lower, lower order; the inner pair is
        // discarded.
        externCmd.Append(Command.MeasureControlTolerance_ZoneLimitsGet(name, ref upperTol, ref innerUpperTol, ref innerLowerTol, ref lowerTol, Parent.Name));

        if (!Parent.ActiveDimensionsNames.Any(d => name.Equals(d, StringComparison.InvariantCultureIgnoreCase)))
        {
          externCmd.Append(Command.MeasureControlRemove(new List<string> { name }, new List<string> { Parent.Name }));
        }
      }
      else
      {
        // Case-insensitive match; when no active dimension matches, no tolerance read is added and
        // both tolerance holders keep their fresh defaults.
        var targetName = Parent.ActiveDimensionsNames.FirstOrDefault(d => name.Equals(d, StringComparison.InvariantCultureIgnoreCase));
        if (targetName != null)
        {
          externCmd.Append(Command.MeasureControlTolerance_ZoneLimitsGet(name, ref upperTol, ref innerUpperTol, ref innerLowerTol, ref lowerTol, Parent.Name));
        }
      }
    }
  }

  [Serializable]
  [DebuggerDisplay("{DebuggerDisplay}")]
  public sealed class Dim : DimBase<double>
  {
    /// <summary>
    /// Optional callbacks forwarded after each stored value changes; only the internal constructor
    /// sets them, so they are null otherwise.
    /// </summary>
    private ValueChangedEventHandler<double> _nominal;
    private ValueChangedEventHandler<double> _measured;
    private ValueChangedEventHandler<double> _lowerTol;
    private ValueChangedEventHandler<double> _upperTol;

    private Dim() :
      base(DimFlag.DEFAULT)
    { }

    public override EName[] Name { get; set; }
    public override double Nominal { get; set; }
    public override double Measured { get; set; }

    public override DimensionToleranceBase<double> Tolerance { get; set; }

    /// <summary>
    /// Sets neither Name nor flags beyond DEFAULT and does not register with the parent.
    /// </summary>
    internal Dim(double nominal, double measured, double lower_tol, double upper_tol,
      IPwObject parent,
      ValueChangedEventHandler<double> nom,
      ValueChangedEventHandler<double> meas,
      ValueChangedEventHandler<double> lowerTol,
      ValueChangedEventHandler<double> upperTol) :
      base(DimFlag.DEFAULT)
    {
      Nominal = nominal;
      Measured = measured;
      Tolerance = new DimensionTolerance(lower_tol, upper_tol);
      Parent = parent;

      _nominal = nom;
      _measured = meas;
      _lowerTol = lowerTol;
      _upperTol = upperTol;
    }

    /// <summary>
    /// Wraps the single name in an array and registers with the parent when one is given.
    /// </summary>
    public Dim(EName name, IPwObject parent, DimFlag flags = DimFlag.DEFAULT) :
      base(parent, flags)
    {
      Name = new[] { name };
      Parent?.RegisterDimension(this);
    }

    private void OnNominalChanged(ValueChangedEventArgs<double> e)
    {
      Nominal = e.NewValue;
      _nominal?.Invoke(e);
    }

    private void OnMeasureChanged(ValueChangedEventArgs<double> e)
    {
      Measured = e.NewValue;
      _measured?.Invoke(e);
    }

    private void OnLowerToleranceChanged(ValueChangedEventArgs<double> e)
    {
      Tolerance.Lower = e.NewValue;
      _lowerTol?.Invoke(e);
    }

    private void OnUpperToleranceChanged(ValueChangedEventArgs<double> e)
    {
      Tolerance.Upper = e.NewValue;
      _upperTol?.Invoke(e);
    }

    /// <summary>
    /// double.MaxValue is the "not read" marker set by Init. For example, after Init with no
    /// nominal reading, Nominal stays double.MaxValue, so IsProper(Nominal) returns false. Any
    /// other state returns false.
    /// </summary>
    public override bool IsProper(PrimitiveState state)
    {
      switch (state)
      {
        case PrimitiveState.Nominal:
          return !Nominal.Equals(double.MaxValue);
        case PrimitiveState.Measured:
          return !Measured.Equals(double.MaxValue);
        default:
          return false;
      }
    }

    /// <summary>
    /// Also replaces the tolerance object, so references to the previous Tolerance stop tracking
    /// this dimension.
    /// </summary>
    internal override void Init()
    {
      Nominal = double.MaxValue;
      Measured = double.MaxValue;
      Tolerance = new DimensionTolerance(double.MaxValue, double.MaxValue);
    }

    protected override void AppendEventHandlers(SDimensionWrapper[] dim)
    {
      SYBETROTools.Assert(dim.Length == Name.Length, "Dim count is not equal dimension names count for object: \"{0}\"", Parent.Name);
      // On a length mismatch no handlers are attached and all values stay at the Init markers.
      if (dim.Length != Name.Length)
        return;

      // Only the first entry is used, matching the single name set by the public constructor. When
      // the NOMINAL flag is off, Nominal is set to 0, so IsProper reports it as valid. When the
      // flag is on but the parent has no nominal, it stays double.MaxValue.
      if (dim[0].Nom != null)
        dim[0].Nom.EventValueChanged += OnNominalChanged;
      else if (!Flags.HasFlag(DimFlag.NOMINAL))
        Nominal = 0;

      if (dim[0].Meas != null)
        dim[0].Meas.EventValueChanged += OnMeasureChanged;
      else if (!Flags.HasFlag(DimFlag.MEASURED))
        Measured = 0;

      // Safe without a null check because GetCommand always creates both tolerance holders.
      dim[0].LTol.EventValueChanged += OnLowerToleranceChanged;
      dim[0].UTol.EventValueChanged += OnUpperToleranceChanged;
    }

    protected override IEnumerable<string> WriteTolerancesTo(Command externCmd, string objectName)
    {
      // The as cast yields null for any other tolerance type, in which case nothing is written.
      return WriteTolerance(externCmd, Tolerance as DimensionTolerance, Name[0].ToPwName(), objectName);
    }

    /// <summary>
    /// Adds a Dimensional control under tolName and sets only its outer upper and lower limits.
    /// Returns that one name, or null when tol is null or not proper.
    /// </summary>
    public static string[] WriteTolerance(Command cmd, DimensionTolerance tol, string tolName, string parentName)
    {
      string[] ret = null;

      if (tol != null && tol.IsProper())
      {
        cmd.Append(Command.MeasureControlAdd("Dimensional", tolName, out MString _, new List<string> { parentName }));
        cmd.Append(Command.MeasureControlTolerance_ZoneLimits(new List<string> { tolName }, tol.Upper, null, null, tol.Lower, new List<string> { parentName }));
        ret = new[] { tolName };
      }

      return ret;
    }

    /// <summary>
    /// Builds a new tolerance object rather than sharing otherDim's; Name, Parent and Flags are
    /// left unchanged.
    /// </summary>
    public void CopyFrom(Dim otherDim, bool copyTolerance = true)
    {
      Nominal = otherDim.Nominal;
      Measured = otherDim.Measured;
      if(copyTolerance) Tolerance = new DimensionTolerance(otherDim.Tolerance.Lower, otherDim.Tolerance.Upper);
    }

    private string DebuggerDisplay => string.Format(CultureInfo.InvariantCulture, "{0}: N={1}; M={2}; LT={3}; UT={4}", Name[0], Nominal, Measured, Tolerance.Lower, Tolerance.Upper);
  }
}
