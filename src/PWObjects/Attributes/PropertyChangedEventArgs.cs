/*
 * Event payloads carrying a nominal and a measured value, plus lower and upper tolerances in the
 * derived type. All values are fixed at construction through private setters, so receivers cannot
 * change what other handlers see.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace SYBETRO.PW.PWObjects.Attributes
{
  [DebuggerDisplay("{DebuggerDisplay}")]
  public class PropertyChangedEventArgs<T> : EventArgs
  {
    public T Nominal { get; private set; }
    public T Measured { get; private set; }

    public PropertyChangedEventArgs(T nominal, T measured)
    {
      Nominal = nominal;
      Measured = measured;
    }

    private string DebuggerDisplay => string.Format(CultureInfo.InvariantCulture, "N:{0}; M:{1}", Nominal, Measured);
  }
  [DebuggerDisplay("{DebuggerDisplay}")]
  public class DimensionChangedEventArgs<T> : PropertyChangedEventArgs<T>
  {
    /// <summary>
    /// Takes the lower tolerance before the upper one, the same order Refresh passes them in.
    /// </summary>
    public DimensionChangedEventArgs(T nominal, T measure, T lower_tol, T upper_tol) : base(nominal, measure)
    {
      UpperTol = upper_tol;
      LowerTol = lower_tol;
    }
    public T UpperTol { get; private set; }
    public T LowerTol { get; private set; }

    private string DebuggerDisplay => string.Format(CultureInfo.InvariantCulture, "N:{0}; M:{1}; LT:{2}; UT:{3}", Nominal, Measured, LowerTol, UpperTol);
  }
}
