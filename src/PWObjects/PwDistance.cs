/*
 * Distance object linking a feature to a reference feature, exposing XYZ and 3D distance
 * dimensions that are read-only. Creation appends a PW distance between the two features to the
 * base creation command. Update rewrites both source features on the existing distance.
 * Post-creation writes point tolerances for each endpoint that needs an additional point, then
 * runs the base post-create step.
 */
using System;
using SYBETRO.Tools.Math;
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
    [Serializable]
    public class PwDistance : PwLinkableObject, IDistance
    {
        private Dim3D m_Distance;
        private Dim m_Dist3D;

        public PwDistance()
        {
           m_Distance = new Dim3D(
                EName.X_DISTANCE, EName.Y_DISTANCE, EName.Z_DISTANCE, 
                this,
                DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.READONLY);

            m_Dist3D = new Dim(
                EName.DIST_3D, 
                this,
                DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.READONLY);
        }

        public override EObject.TYPE GetPwType()
        {
            return EObject.TYPE.DISTANCE;
        }

        #region Overrides of PwObjectBase

        public override bool HasNominal { get; protected set; }
        public override bool HasMeasured { get; protected set; }

        protected override MsclEngine.Command CreateInPwInternal()
        {
            // Starts from the base creation command, so the distance command runs after whatever
            // the base prepares.
            var cmd = base.CreateInPwInternal();

            cmd.Append(MsclEngine.Command.FeatureDistanceCreate(
                FeatureName,
                ReferenceFeatureName,
                Name));

            return cmd;
        }

        protected override MsclEngine.Command UpdateInPwInternal()
        {
            var cmd = new MsclEngine.Command();

            // Both source features are reassigned on every update, reference first, whether or not
            // they changed.
            cmd.Append(MsclEngine.Command.TreeviewFeatureDistancePropertiesSource_FeatureReference_Feature(
                ReferenceFeatureName,
                Name));
            cmd.Append(MsclEngine.Command.TreeviewFeatureDistancePropertiesSource_FeatureFeature(
                FeatureName,
                Name));

            return cmd;
        }

        protected override MsclEngine.Command PostCreateInPw()
        {
            var cmd = new MsclEngine.Command();

            //PW-266: point creation with tolerance
            if (IsAdditionalPointCreationRequired(ReferenceFeature))
            {
                // Tolerances are written under the reference feature's name, with dimension names
                // mapped through PwPoint's conversion.
                cmd.Append(WriteTolerances(ReferenceFeatureName, d => PwPoint.ConvertDimensionName(d), ReferenceFeature.Object));
            }
            
            //PW-266: point creation with tolerance
            if (IsAdditionalPointCreationRequired(Feature))
            {
                cmd.Append(WriteTolerances(FeatureName, d => PwPoint.ConvertDimensionName(d), Feature.Object));
            }

            // The base post-create step runs last, after the tolerances of both endpoints.
            cmd.Append(base.PostCreateInPw());

            return cmd;
        }

        protected override MsclEngine.Command GetFeatureCommand(out MsclEngine.MString feature)
        {
            // Reads the distance's current source feature name from PW into the out value;
            // GetReferenceFeatureCommand does the same for the reference feature.
            return MsclEngine.Command.TreeviewFeatureDistancePropertiesSource_FeatureFeatureGet(
                out feature,
                Name);
        }

        protected override MsclEngine.Command GetReferenceFeatureCommand(out MsclEngine.MString refFeature)
        {
            return MsclEngine.Command.TreeviewFeatureDistancePropertiesSource_FeatureReference_FeatureGet(
                out refFeature,
                Name);
        }

        #endregion

        public IDimension3D Distance { get { return m_Distance; } }
        public IDimension<double> Distance3D { get { return m_Dist3D; } }
    }
}
