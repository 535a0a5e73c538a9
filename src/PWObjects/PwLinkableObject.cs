using System;
using System.Collections.Generic;
using System.Linq;
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools.ObjectCompare;
using MsclEngine;

namespace SYBETRO.PW.PWObjects
{
    /// <summary>
    /// A feature built from a feature and a reference feature, its first and second sub-objects.
    /// A comparison point cannot be linked directly, so a point is made from it and linked instead.
    /// </summary>
    [Serializable]
    public abstract class PwLinkableObject : PwFeature
    {
        [ObjectCompareIgnored]
        public SubObject Feature => SubObjects.ElementAtOrDefault(0);

        [ObjectCompareIgnored]
        public SubObject ReferenceFeature => SubObjects.ElementAtOrDefault(1);

        public string FeatureName => GetLinkedName(Feature);

        public string ReferenceFeatureName => GetLinkedName(ReferenceFeature);

        protected abstract Command GetFeatureCommand(out MString feature);

        protected abstract Command GetReferenceFeatureCommand(out MString refFeature);

        /// <summary>
        /// PW-266: a comparison point source needs a point created from it.
        /// </summary>
        protected static bool IsAdditionalPointCreationRequired(SubObject feature)
        {
            return feature?.Object is IComparisonPoint;
        }

        /// <summary>
        /// The point made by the comparison point's GetMiddlePointCommand is named like its
        /// MidPointName, "&lt;name&gt;_PT".
        /// </summary>
        private static string GetLinkedName(SubObject feature)
        {
            return IsAdditionalPointCreationRequired(feature) ? feature.Name + "_PT" : feature?.Name;
        }

        /// <summary>
        /// The two source features replace the sub-objects, the feature first.
        /// </summary>
        protected override void ReadFromPwInternal(Command externalCommand)
        {
            base.ReadFromPwInternal(externalCommand);

            GetFeatureCommand(out MString feature).Append(GetReferenceFeatureCommand(out MString refFeature)).Execute();
            SubObjects = new List<SubObject>();
            RegisterSubObject(feature.Value);
            RegisterSubObject(refFeature.Value);
        }

        /// <summary>
        /// Creates the points the sources need; the subclass appends its own creation after them.
        /// </summary>
        protected override Command CreateInPwInternal()
        {
            var cmd = new Command();
            foreach (var feature in new[] { Feature, ReferenceFeature })
            {
                if (IsAdditionalPointCreationRequired(feature))
                {
                    cmd.Append(((PwObjectBase)feature.Object).GetMiddlePointCommand());
                }
            }

            return cmd;
        }

        /// <summary>
        /// Not used: the object has no primitive of its own, see CreateInPwInternal.
        /// </summary>
        protected override Command CreatePrimitiveInternal(PrimitiveState primitiveState)
        {
            return null;
        }

        /// <summary>
        /// Has no position of its own, so the positioning comes from the two sources.
        /// </summary>
        public override Positioning GetNominalYPositioning()
        {
            return GetNominalYPositioningFromSubObjects();
        }
    }
}
