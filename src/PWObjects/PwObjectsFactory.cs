/*
 * Creates feature objects by name and initializes each one against a storage. The generic Create
 * constructs any concrete type that has a parameterless constructor, sets its name, then calls
 * TryToInitObject with the storage from the per-call options, or from CreationOptions when no
 * options are passed. The typed methods only fix the concrete class and return its interface type.
 * The two RPS methods take no options and read CreationOptions.Storage; the feature-point variant
 * also asserts that storage is set and applies a bound object name and three alignment flags.
 */
using System;
using SYBETRO.PW.PWObjects;

namespace SYBETRO.PW.PWObjects
{
    [Serializable]
    public class PwObjectsFactory
    {
        public ObjectCreationOptions CreationOptions { get; set; }

        /// <summary>
        /// Initialization uses the storage of the given options, or else CreationOptions.Storage, so
        /// one of them must be set or this throws on null.
        /// </summary>
        public TConcrete Create<TConcrete>(string name, ObjectCreationOptions options = null) where TConcrete : PwObjectBase, new()
        {
            var ret = new TConcrete()
                {Name = name};
            // Per-call options take full precedence: options whose Storage is null do not fall
            // back to CreationOptions.
            ret.TryToInitObject((options ?? CreationOptions).Storage);

            return ret;
        }

        /// <summary>
        /// Each typed factory method below only fixes the concrete type and hands the options on.
        /// </summary>
        public ICircle CreateCircle(string name, ObjectCreationOptions options = null)
            => Create<PwCircle>(name, options);
        public IPlane CreatePlane(string name, ObjectCreationOptions options = null)
            => Create<PwPlane>(name, options);
        public IPoint CreatePoint(string name, ObjectCreationOptions options = null)
            => Create<PwPoint>(name, options);
        public ILine CreateLine(string name, ObjectCreationOptions options = null)
            => Create<PwLine>(name, options);
        public ICylinder CreateCylinder(string name, ObjectCreationOptions options = null)
            => Create<PwCylinder>(name, options);
        public ISlot CreateSlot(string name, ObjectCreationOptions options = null)
            => Create<PwSlot>(name, options);
        public IRectangle CreateRectangle(string name, ObjectCreationOptions options = null)
            => Create<PwRectangle>(name, options);
        public IDistance CreateDistance(string name, ObjectCreationOptions options = null)
            => Create<PwDistance>(name, options);
        public IPolygon CreatePolygon(string name, ObjectCreationOptions options = null)
            => Create<PwPolygon>(name, options);
        public IEllipse CreateEllipse(string name, ObjectCreationOptions options = null)
            => Create<PwEllipse>(name, options);
        public ICone CreateCone(string name, ObjectCreationOptions options = null)
            => Create<PwCone>(name, options);
        public ISphere CreateSphere(string name, ObjectCreationOptions options = null)
            => Create<PwSphere>(name, options);
        public IComparisonPoint CreateComparisonPoint(string name, ObjectCreationOptions options = null)
            => Create<PwComparisonPoint>(name, options);
        public ITrimPoint CreateTrimPoint(string name, ObjectCreationOptions options = null)
            => Create<PwTrimPoint>(name, options);
        public IHemmedEdge CreateHemmedEdge(string name, ObjectCreationOptions options = null)
            => Create<PwHemmedEdge>(name, options);
        public ICrossSection CreateCrossSection(string name, ObjectCreationOptions options = null)
            => Create<PwCrossSection>(name, options);
        public IAngle CreateAngle(string name, ObjectCreationOptions options = null)
            => Create<PwAngle>(name, options);

        public PwRpsFeaturePoint CreateRpsFeaturePoint(string name, string boundedObjName = "", bool xAlign = true, bool yAlign = true, bool zAlign = true)
        {
            // Storage must be present before construction, because it is passed both to the
            // constructor and again to TryToInitObject.
            Tools.SYBETROTools.Assert(CreationOptions?.Storage!=null, "Storage not set canot properly create RPS point");
            var ret = new PwRpsFeaturePoint(CreationOptions?.Storage)
            {
                Name = name
            };
            ret.TryToInitObject(CreationOptions?.Storage);


            // A null or empty bound name leaves BoundObject.Name as initialization set it.
            if (!string.IsNullOrEmpty(boundedObjName))
            {
                ret.BoundObject.Name = boundedObjName;
            }

            // The flags are assigned after initialization, so they override any values it set.
            // They default to true, so a call with only a name yields a point aligned on all three
            // axes.
            ret.XAlign = xAlign;
            ret.YAlign = yAlign;
            ret.ZAlign = zAlign;

            return ret;
        }

        public PwRpsSurfacePoint CreateRpsSurfacePoint(string name)
        {
            var ret = new PwRpsSurfacePoint()
            {
                Name = name
            };
            // There is no assert here, so when CreationOptions is missing, the null-conditional
            // passes null storage to TryToInitObject.
            ret.TryToInitObject(CreationOptions?.Storage);
            return ret;
        }

        /// <summary>
        /// The measurement creators follow the same pattern as the typed methods above, including
        /// the options fallback.
        /// </summary>
        public IFlushGap CreateFlushGap(string name, ObjectCreationOptions options = null)
           => Create<PwFlushGap>(name, options);

        public INumericalCustomMeasurement CreateNumericalCustomMeasurement(string name, ObjectCreationOptions options = null)
            => Create<PwNumericalCustomMeasurement>(name, options);

        public IQualitativeCustomMeasurement CreateQualitativeCustomMeasurement(string name, ObjectCreationOptions options = null)
            => Create<PwQualitativeCustomMeasurement>(name, options);
    }
}
