/*
 * Compares the nominal and measured values of double attributes within a given deviation, and can
 * copy measured into nominal; IsMatch selects the properties it handles.
 */
namespace SYBETRO.PW.PWObjects.Attributes.NomMeasCompare
{
    using System.Reflection;

    using SYBETRO.Tools;
    using SYBETRO.Tools.ObjectCompare;

    public class DoubleAttributeNomMeasComparer : INomMeasComparer
    {
        private readonly IComparer _doubleComparer;

        public DoubleAttributeNomMeasComparer(double deviation)
        {
            _doubleComparer = new DoubleComparer(deviation);
        }

        public void Compare(object propValue, string propertyName, ObjectComparerResult result)
        {
            // The as cast gives null for any value that is not an IAttribute<double>, so callers
            // pass only properties for which IsMatch returned true.
            var doubleProperty = propValue as IAttribute<double>;
            _doubleComparer.Compare(
                doubleProperty.Nominal,
                doubleProperty.Measured,
                result,
                new PropertyPath(),
                propertyName);
        }

        public void ApplyMeasToNom(object propValue, string propertyName, ObjectComparerResult result)
        {
            var doubleProperty = propValue as IAttribute<double>;
            doubleProperty.Nominal = doubleProperty.Measured;
        }

        public bool IsMatch(PropertyInfo pi)
        {
            // Matches any property whose declared type implements IAttribute<double>, such as
            // DoubleProperty.
            return typeof(IAttribute<double>).IsAssignableFrom(pi.PropertyType);
        }
    }
}
