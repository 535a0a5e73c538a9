/*
 * Converts EMeasureMethod values into display strings through an extension method.
 */
namespace SYBETRO.PW;

public static class EMeasureMethodExtensions
{
    /// <summary>
    /// Values with no listed case, including out-of-range casts, give "Undefined".
    /// </summary>
    public static string ToPwName(this EMeasureMethod method)
        => method switch
        {
            EMeasureMethod.EXTRACT => "Extract",
            EMeasureMethod.CNC_PROBE => "CNC Probe",
            EMeasureMethod.PROBE => "Probe",
            _ => "Undefined",
        };
}
