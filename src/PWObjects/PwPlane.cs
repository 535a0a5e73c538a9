/*
 * Models a plane feature defined by a centroid position and a normal direction, plus a read-only
 * measured normal distance. Init creates these dimensions after the base init.
 * CreatePrimitiveInternal builds the engine plane from point and normal for one state. The
 * name-taking overload lets CreateDummyAndUpdate build a temporary copy under a unique name, read
 * it back, copy its nominal centroid and delete it. Compare runs that refresh first, so the
 * nominal centroid reflects what the engine reports before public properties are compared.
 */
using SYBETRO.PW.PWObjects.Attributes;
using System;
using SYBETRO.PW.CustomProperties;
using SYBETRO.Tools.LoggingSystem.DLog;
using SYBETRO.Tools.Math;
using SYBETRO.Tools.ObjectCompare;

namespace SYBETRO.PW.PWObjects
{
    [Serializable]
    public class PwPlane : PwFeature, IPlane, ICustomObjectCompare
    {
        public PwPlane()
        {
        }


        protected override void Init()
        {
            base.Init();

            // This sets the base Position field, so Position and Centroid both return this
            // centroid dimension.
            m_Position = new Dim3D(EName.CENTROID_X, EName.CENTROID_Y, EName.CENTROID_Z, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);

            m_NormalDistance = new Dim(EName.NORMAL_DIST, this, DimFlag.MEASURED | DimFlag.READONLY);
            m_NormalDistance.EventDimensionChanged += OnNormalDistanceChanged;

            m_Direction = new Dim3D(EName.I, EName.J, EName.K, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
            m_Direction.EventDimensionChanged += OnDirectionChanged;
        }

        private void OnDirectionChanged(DimensionChangedEventArgs<Vec3D> e)
        {
        }

        private void OnNormalDistanceChanged(DimensionChangedEventArgs<double> e)
        {
        }

        public override EObject.TYPE GetPwType()
        {
            return EObject.TYPE.PLANE;
        }

        protected override MsclEngine.Command CreatePrimitiveInternal(PrimitiveState primitiveState)
        {
            return CreatePrimitiveInternal(Name, primitiveState);
        }

        protected MsclEngine.Command CreatePrimitiveInternal(string name, PrimitiveState primitiveState)
        {
            MsclEngine.Command c = new MsclEngine.Command();
            // Point and normal are read per component for the requested state, and the plane size
            // comes from CPolyWorksBase.PlaneSize.
            c.Append(MsclEngine.Command.FeaturePrimitivePlaneCreateFrom_Point_And_Normal(Position.GetPrimitive(primitiveState).x, Position.GetPrimitive(primitiveState).y, Position.GetPrimitive(primitiveState).z, Normal.GetPrimitive(primitiveState).i, Normal.GetPrimitive(primitiveState).j, Normal.GetPrimitive(primitiveState).k, primitiveState.ToPwString(), name, null, CPolyWorksBase.PlaneSize, 4));
            return c;
        }

        public void CreateDummyAndUpdate()
        {
            // For example, a plane named P1 gives P1_Dummy, which GetUniqueObjectName may change
            // if that name is already taken.
            string dummyPlaneName = Name + "_Dummy";
            dummyPlaneName = MsclEngine.MsclTools.GetUniqueObjectName(dummyPlaneName);
            // Only the nominal primitive is built, so only the nominal centroid can be refreshed.
            var cmd = CreatePrimitiveInternal(dummyPlaneName, PrimitiveState.Nominal);
            cmd.Execute(MsclEngine.CommandBase.ExecutionOptions.ToplevelOnly);
            try
            {
                var dummy = new PwPlane()
                    {Name = dummyPlaneName};
                // The dummy is initialized and read with null storage; it exists only to read the
                // engine's values back.
                dummy.TryToInitObject(null);
                // Only the nominal centroid is copied. A failed read throws into the catch below,
                // which logs and does not rethrow, so the caller gets no failure signal.
                if (dummy.ReadFromPw(null))
                    Centroid.Nominal = dummy.Centroid.Nominal;

                else
                    throw new Exception("Unable to read the dummy Plane '" + dummyPlaneName + "' from PW!");
            }
            catch (Exception exc)
            {
                Log.Error("Unexpected Error while updating Dummy-Plane '" + Name + "'. Exception: " + exc.Message, exc, "CreateDummyAndUpdate");
            }
            finally
            {
                // The finally block deletes the dummy whether the read succeeded or failed.
                MsclEngine.Command.EditObjectDelete(dummyPlaneName).Execute(MsclEngine.CommandBase.ExecutionOptions.ToplevelOnly);
            }
        }

        public override MsclEngine.Command GetMiddlePointCommand()
        {
            // A plane has no middle-point command, so callers get null here.
            return null;
        }

        public IAttribute<Vec3D> Normal => m_Direction;


        public IDimension<double> NormalDistance => m_NormalDistance;

        public IDimension3D Centroid => Position;

        /// <summary>
        /// Position is left out of comparisons; the same value is still compared through Centroid.
        /// </summary>
        [ObjectCompareIgnored]
        public override IDimension3D Position => base.Position;


        public ObjectComparerResult Compare(object to, ObjectCompareOptions options)
        {
            // Compare has side effects: it creates and deletes an engine object and may overwrite
            // the nominal centroid before comparing.
            CreateDummyAndUpdate();
            return ObjectComparer.PublicInstancePropertiesEqual(this, to, options);
        }

        protected Dim m_NormalDistance;
        protected Dim3D m_Direction;

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
    }
}
