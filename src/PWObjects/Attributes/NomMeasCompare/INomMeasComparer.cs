using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools.ObjectCompare;
using System.Reflection;

namespace SYBETRO.PW.PWObjects.Attributes.NomMeasCompare
{
    public interface INomMeasComparer
    {
        /// <summary>
        /// Compares nominal and measured values of one property
        /// </summary>
        /// <param name="propValue">The property value, e.g.nominal or nominals array</param>
        /// <param name="propertyName">The name of the porperty, if it is a nominal one it must end with ".Nominal" e.g. "Measured.X.Nominal" or "TrapezoidPoint.Nominal"</param>
        /// <param name="result">The result</param>
        void Compare(object propValue, string propertyName, ObjectComparerResult result);

        /// <summary>
        /// Copies measured values onto nominal ones; propertyName follows the same ".Nominal"
        /// naming rule as Compare.
        /// </summary>
        void ApplyMeasToNom(object propValue, string propertyName, ObjectComparerResult result);

		/// <summary>
		/// Tells whether this comparer handles the given property.
		/// </summary>
		bool IsMatch(PropertyInfo pi);
    }
}
