/*
 * Reads the host project's objects into a CD3DClass storage. RecoverObjects collects features,
 * comparison points, cross-sections, flush-and-gap objects, reference targets and custom
 * measurements. For each kind, the host's type strings are mapped to objects created by the
 * factory; the result is optionally filtered by name and then read from the host under a progress
 * bar. Afterwards the storage is put back into collection order and post-processed, and the piece
 * name is written to the shared base class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MsclEngine;
using SYBETRO.PW.CustomProperties;
using SYBETRO.PW.PWObjects;
using SYBETRO.Tools;
using SYBETRO.Tools.Controls;
using SYBETRO.Tools.LoggingSystem.DLog;

namespace SYBETRO.PW
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class CPWMeasure : CPolyWorksBase
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public static bool ExportAllDimensions { get; set; } = false;
        /// <summary>
        /// One storage per instance: RecoverObjects adds read objects to it and returns this same
        /// instance on every call.
        /// </summary>
        private CD3DClass _storage;
        private PwObjectsFactory _objectsFactory;

        /// <summary>
        /// The factory and the storage reference each other. Objects the factory creates receive
        /// this storage through their creation options and are marked as not yet parsed.
        /// </summary>
        public CPWMeasure()
        {
            _storage = new CD3DClass();
            var options = new ObjectCreationOptions {IsParsed = false, Storage = _storage};
            _objectsFactory = new PwObjectsFactory {CreationOptions = options};
            _storage.ObjectsFactory = _objectsFactory;
        }

        public static bool ReadCustomProperties = true;

        /// <summary>
        /// recoverObjects is a flag set, so ALL or any combination of flags picks the kinds to
        /// collect. Custom measurements are collected whatever flags are given. objectNamesToRead
        /// filters by name, ignoring case under the invariant culture, so "circle1" keeps an object
        /// named "Circle1"; null means no filter.
        /// </summary>
        public CD3DClass RecoverObjects(ERecoverObjects recoverObjects = ERecoverObjects.ALL,
            ICollection<string> objectNamesToRead = null)
        {
            var list = new List<IPwObject>();
            if (recoverObjects.HasFlag(ERecoverObjects.FEATURES))
            {
                list.AddNotNull(GetFeatures());
            }

            if (recoverObjects.HasFlag(ERecoverObjects.COMPARISON_POINTS))
            {
                list.AddNotNull(GetComparisonPoints());
            }

            if (recoverObjects.HasFlag(ERecoverObjects.CROSS_SECTIONS))
            {
                list.AddNotNull(GetCrossSections());
            }

            if (recoverObjects.HasFlag(ERecoverObjects.FLUSH_GAP_OBJECTS))
            {
                list.AddNotNull(GetFlushAndGap());
            }

            if (recoverObjects.HasFlag(ERecoverObjects.RPS_OBJECTS))
            {
                list.AddNotNull(GetRpsPoints());
            }

            list.AddNotNull(GetCustomMeasurements());

            if (objectNamesToRead != null)
            {
                list = list.Where(o => objectNamesToRead.Contains(o.Name, StringComparer.Create(CultureInfo.InvariantCulture, true))).ToList();
            }


            // The names are captured before reading, so the storage can be reordered to this
            // collection order afterwards.
            var objectNames = list.Select(n => n.Name).ToList();

            // The progress bar's maximum is the number of objects left after filtering.
            FormProgressBar.SingleInstance.Start(Properties.Resources.ReadObjs, objectNames.Count, MainWindow);

            BeforeRecoverFromPw(list);
            int i = 0;
            do
            {
                ReadObjects(list, _storage);
            } while (list.Any() && i++ < 5);

            // Sorts by position in objectNames. An object whose name is not in that list gets
            // index -1 and sorts first; ties keep their existing order.
            _storage.PwObjects = _storage.PwObjects.OrderBy(n => objectNames.IndexOf(n.Name)).ToList();

            FormProgressBar.SingleInstance.End();

            SYBETROTools.Assert(!list.Any(),
                "Some objects are not readed, maybe some dependency objects are not selected for export: \"" +
                string.Join("\", \"", list.Select(n => n.Name)) + "\"");

            AfterRecoverFromPw(_storage);

            return _storage;
        }

        /// <summary>
        /// Iterates over a copy because objects are removed from list during the loop. Only objects
        /// whose ReadFromPw returns true are added to the storage. An exception from one object is
        /// logged and the loop continues with the next, without a progress step for the failed one.
        /// </summary>
        private void ReadObjects(IList<IPwObject> list, IStorage sybeTroData)
        {
            foreach (var objToRead in list.ToArray())
            {
                try
                {
                    list.Remove(objToRead);
                    // Remove object from list to so that the do while loop doesn't infiniately try to read it
                    if (objToRead.ReadFromPw(sybeTroData))
                    {
                        sybeTroData.AddObject(objToRead);
                    }

                    FormProgressBar.SingleInstance.ProgressInc();
                }
                catch (Exception e)
                {
                    Log.Error(e, nameof(ReadObjects));
                }
            }
        }

        /// <summary>
        /// Runs before any read. It clears the comparison point data kept by ObjectCp, disables
        /// refresh, and lets each object that is a PwObjectBase prepare itself. Other IPwObject
        /// implementations are passed over by the as-cast.
        /// </summary>
        private void BeforeRecoverFromPw(IList<IPwObject> objects)
        {
            ObjectCp.ResetStoredCpData();
            RefreshEnable(false);
            foreach (var obj in objects)
            {
                (obj as PwObjectBase)?.BeforeRecoverFromPW();
            }
        }

        /// <summary>
        /// Runs after reading. The storage is post-processed first, then the piece name is queried
        /// and written to the static CPolyWorksBase.PieceName, and finally refresh is re-enabled.
        /// </summary>
        private void AfterRecoverFromPw(CD3DClass storage)
        {
            storage.PostLoad();
            Command command = Command.PiecePropertiesStandardGet("Piece Name", out MString
            pieceName);
            command.Execute(CommandBase.ExecutionOptions.Quiet);
            CPolyWorksBase.PieceName = pieceName.Value;
            RefreshEnable(true);
        }

        /// <summary>
        /// Names and types come back as parallel lists paired by index. If their counts differ, an
        /// empty list is returned rather than pairing them wrongly. The switch is case-sensitive:
        /// "Circle" yields a circle object, while an unlisted type string is logged and skipped.
        /// </summary>
        private IList<IPwObject> GetFeatures()
        {
            var names = GetFeaturesNames(false);
            var types = GetAllFeatureTypes(names);
            var list = new List<IPwObject>();

            if (types.Count != names.Count)
            {
                Log.Error("Could not recover features. Types count is not equal names count!", nameof(GetFeatures));
                return list;
            }

            for (var i = 0; i < names.Count; i++)
            {
                IPwObject obj = null;
                var name = names[i];
                switch (types[i])
                {
                    case "Circle":
                        obj = _objectsFactory.CreateCircle(name);
                        break;
                    case "Plane":
                        obj = _objectsFactory.CreatePlane(name);
                        break;
                    case "Point":
                        obj = _objectsFactory.CreatePoint(name);
                        break;
                    case "Cylinder":
                        obj = _objectsFactory.CreateCylinder(name);
                        break;
                    case "Slot":
                        obj = _objectsFactory.CreateSlot(name);
                        break;
                    case "Rectangle":
                        obj = _objectsFactory.CreateRectangle(name);
                        break;
                    case "Sphere":
                        obj = _objectsFactory.CreateSphere(name);
                        break;
                    case "Cone":
                        obj = _objectsFactory.CreateCone(name);
                        break;
                    case "Distance":
                        obj = _objectsFactory.CreateDistance(name);
                        break;
                    case "Polygon":
                        obj = _objectsFactory.CreatePolygon(name);
                        break;
                    case "Ellipse":
                        obj = _objectsFactory.CreateEllipse(name);
                        break;
                    case "Angle":
                        obj = _objectsFactory.CreateAngle(name);
                        break;
                    case "Line":
                        obj = _objectsFactory.CreateLine(name);
                        break;
                    default:
                        Log.Warn("Given feature is not supported in SYBETRO++: \"" + name + "\"(" + types[i] + ")", nameof(GetFeatures));
                        break;
                }
                if (obj != null)
                {
                    list.Add(obj);
                }
            }
            return list;
        }

        /// <summary>
        /// Uses the same index pairing and count check as GetFeatures. Surface, Boundary and Hemmed
        /// edge map to comparison, trim and hemmed edge objects; any other type is logged and
        /// skipped.
        /// </summary>
        public IList<IPwObject> GetComparisonPoints()
        {
            var list = new List<IPwObject>();

            var names = GetComparisonPointNames(false);
            var types = GetAllComparisonPointTypes(names);

            if (names.Count != types.Count)
            {
                Log.Error("Could not recover comparison points. Types count is not equal names count!", nameof(GetComparisonPoints));
                return list;
            }

            for (var i = 0; i < names.Count; i++)
            {
                var name = names[i];
                IPwObject obj = null;
                switch (types[i])
                {
                    case "Surface":
                        obj = _objectsFactory.CreateComparisonPoint(name);
                        break;
                    case "Boundary":
                        obj = _objectsFactory.CreateTrimPoint(name);
                        break;
                    case "Hemmed edge":
                        obj = _objectsFactory.CreateHemmedEdge(name);
                        break;
                    default:
                        Log.Warn("Given comparison point is not supported in SYBETRO++: \"" + name + "\"(" + types[i] + ")", nameof(GetComparisonPoints));
                        break;
                }
                if (obj != null)
                {
                    list.Add(obj);
                }
            }
            return list;
        }

        /// <summary>
        /// Types are looked up by each name's position in names. Feature targets are created with
        /// an empty second argument, and surface targets by name alone. Other types are logged and
        /// skipped.
        /// </summary>
        private IList<IPwObject> GetRpsPoints()
        {
            var list = new List<IPwObject>();

            var names = GetAllRpsPointsNames();
            var types = GetAllRpsTypes(names);
            for (var i = 0; i < names.Count; i++)
            {
                var name = names[i];
                IPwObject obj = null;

                switch (types[i])
                {
                    case "Feature":
                        obj = _objectsFactory.CreateRpsFeaturePoint(name, "");
                        break;
                    case "Surface":
                        obj = _objectsFactory.CreateRpsSurfacePoint(name);
                        break;
                    default:
                        Log.Warn("Reference Target is not supported from SYBETRO++: \"" + name + "\"(" + types[i] + ")", nameof(GetRpsPoints));
                        break;
                }
                if (obj != null)
                {
                    list.Add(obj);
                }
            }
            return list;
        }

        /// <summary>
        /// Every flush-and-gap name yields an object, with no type lookup.
        /// </summary>
        private IList<IPwObject> GetFlushAndGap()
        {
            var list = new List<IPwObject>();
            foreach (var name in GetAllFlusGapNames())
            {
                var fs = _objectsFactory.CreateFlushGap(name);
                list.Add(fs);
            }
            return list;
        }

        private IList<IPwObject> GetCrossSections()
        {
            var list = new List<IPwObject>();
            // StartsWith ignores case but Contains does not, so "CRS_BH1" is skipped while
            // "crs_bh1" is kept.
            foreach (var name in GetCrossSectionsNames(false))
            {
                // Ignore MODS cross section
                if (name.StartsWith("crs", StringComparison.InvariantCultureIgnoreCase) && name.Contains("BH"))
                {
                    continue;
                }
                var cs = _objectsFactory.CreateCrossSection(name);
                list.Add(cs);
            }
            return list;
        }

        /// <summary>
        /// With no custom measurement names, returns an empty list before the two name queries run.
        /// Otherwise each name is checked against the numerical list first, then the qualitative
        /// list. A name found in neither is logged and skipped.
        /// </summary>
        public IList<IPwObject> GetCustomMeasurements()
        {
            var list = new List<IPwObject>();
            var customMeasurementNames = GetCustomMeasurementNames(false);
            if(customMeasurementNames.Count == 0)
            {
                return list;
            }
            var command = Command.TreeviewCustom_MeasurementNumericalNameAllGet(out var measurementNumericalNames);
            command.Execute(CommandBase.ExecutionOptions.Quiet);
            
            command = Command.TreeviewCustom_MeasurementQualitativeNameAllGet(out var measurementQualitativetNames);
            command.Execute(CommandBase.ExecutionOptions.Quiet);

            foreach (var name in customMeasurementNames)
            {
                IPwObject pwObject = null;
                if (measurementNumericalNames.Value.Contains(name))
                {
                    pwObject = _objectsFactory.CreateNumericalCustomMeasurement(name);
                }
                else if (measurementQualitativetNames.Value.Contains(name))
                {
                    pwObject = _objectsFactory.CreateQualitativeCustomMeasurement(name);
                }
                else
                {
                    Log.Warn("Given custom measurement is not supported in SYBETRO++: \"" + name + "\"", nameof(GetCustomMeasurements));
                }
                if(pwObject != null)
                {
                    list.Add(pwObject);
                }
            }
            return list;
        }

        /// <summary>
        /// Recovers every kind into a fresh instance and indexes the objects by name. ToDictionary
        /// throws if two objects share a name. Host refresh is disabled again after RecoverObjects
        /// re-enabled it, so it stays off on return.
        /// </summary>
        public static Dictionary<string, IPwObject> GetExistingPwObjects()
        {
            var measure = new CPWMeasure();
            var storage = measure.RecoverObjects();
            RefreshEnable(false);
            return storage.PwObjects.ToDictionary(o => o.Name);
        }
    }
}
