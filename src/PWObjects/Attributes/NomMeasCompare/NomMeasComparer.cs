/*
 * Compares the nominal and measured values of each attribute on an object through reflection. The
 * extension method caches a comparer list per deviation and passes it to the walker. The walker
 * takes, for each public instance property, the first comparer whose IsMatch accepts it. A
 * property whose type implements IAttribute<> but finds no comparer is reported as a difference
 * carrying an explanatory message, and a warning is logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SYBETRO.Tools.ObjectCompare;
using SYBETRO.Tools.LoggingSystem;


namespace SYBETRO.PW.PWObjects.Attributes.NomMeasCompare
{
    public static class NomMeasComparer
    {
        private static readonly SYBETRO.Tools.LoggingSystem.DLog.Logger Log = SYBETRO.Tools.LoggingSystem.DLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Paired with _comparers; the first call builds the list whatever this starting value is.
        /// </summary>
        private static double _deviation = 0.1;

        private static List<INomMeasComparer> _comparers;

        public static SYBETRO.Tools.ObjectCompare.ObjectComparerResult CompareNomToMeas<T>(this T self, double deviation) where T : IPwObject
        {
            // The comparer list is built once and reused; it is rebuilt whenever the requested
            // deviation differs from the cached one.
            if (_comparers == null || _deviation != deviation)
            {
                _deviation = deviation;
                // Order matters, because the walker uses the first comparer whose IsMatch accepts
                // a property.
                _comparers = new List<INomMeasComparer>
                {
                    new Vec3DAttributeNomMeasComparer(deviation),
                    new DoubleAttributeNomMeasComparer(deviation),
                };
            }

            ObjectComparerResult result = new ObjectComparerResult();
            CompareNomToMeas(self, _comparers, result);
            return result;

        }

        /// <summary>
        /// Properties with these names are never compared or reported.
        /// </summary>
        private static HashSet<string> _ignoredProperties = new HashSet<string>() { "RealtiveCmpPoint", "InSpaceOrientation", "NumberOfSides", "CornerRadius" };

        public static void CompareNomToMeas(object self, List<INomMeasComparer> comparers, ObjectComparerResult result)
        {
            try
            {
                Type type = self.GetType();
                PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);

                foreach (PropertyInfo pi in properties)
                {

                    // Indexers are skipped because GetValue is called without index arguments.
                    if (_ignoredProperties.Contains(pi.Name) || ObjectComparer.IsIndexer(pi))
                    {
                        continue;
                    }

                    object propValue = pi.GetValue(self, null);
                    var comparer = comparers.FirstOrDefault(c => c.IsMatch(pi));

                    if (comparer != null)
                    {
                        // found comparer for object
                        string.Format("Comparing {0}.{1} [{2}]", type.Name, pi.Name, pi.PropertyType);

                        // A matched property whose value is null is skipped without a difference.
                        if (propValue != null)
                        {
                            comparer.Compare(propValue, pi.Name, result);
                        }
                    }
                    else if ((pi.PropertyType.GetInterfaces().Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IAttribute<>))))
                    {
                        //is attribute inherit, but no comparer found?
                        string msg = $"The property '{pi.Name}' could not be compared. There was no comparer for type '{pi.PropertyType}'. Please contact your supplier to report this problem."; 
                        result.AddDifference(new PropertyPath(), pi.Name, msg, null);
                        Log.Warn(msg, nameof(CompareNomToMeas));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the walk; differences already added stay in result.
                Log.Error(ex, nameof(CompareNomToMeas));
            }
        }
    }
}
