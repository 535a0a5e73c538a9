/*
 * Models a point feature that may be a plain coordinate, a construction from several sub-objects,
 * or tied to a connected surface point named in a custom property. After parsing, and again after
 * loading, a non-empty ConnectedSurfacePoint property registers the named storage object as a
 * sub-object. Otherwise, after parsing, typed sub-objects get referenced feature points.
 * CreatePrimitiveInternal tries, in this order, a stored CreationCommand, a from-points
 * construction when there are two or more sub-objects, and a direct coordinate creation. Helpers
 * map dimension names to plain X, Y and Z and classify the point by its DependencyType text.
 */
using SYBETRO.PW.CustomProperties;
using SYBETRO.PW.PWObjects.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYBETRO.PW.PWObjects
{
    [Serializable]
    public class PwPoint : PwDistance3dFeature, IPoint
    {
        public PwPoint()
        {
        }


        public override EObject.TYPE GetPwType()
        {
            return EObject.TYPE.POINT;
        }

        public override void AfterAllObjectsParsed(IStorage storage, IList<IPwObject> addedSubObjects)
        {
            base.AfterAllObjectsParsed(storage, addedSubObjects);
                // The connected-surface-point property takes precedence: when it is set, no
                // sub-object is turned into a referenced feature point.
                string connectedSurfacePoint = GetCPVal(ObjectCustomProperties.ConnectedSurfacePoint);
                if (!string.IsNullOrEmpty(connectedSurfacePoint))
                {
                    // The property value is used as the name for the storage lookup.
                    IPwObject subObject = storage.GetObject(connectedSurfacePoint);
                    RegisterSubObject(subObject);
                }
                else
                {
                    foreach (var subObject in SubObjects)
                    {
                        // Sub-objects with no object, or whose type is NONE, are skipped.
                        if (subObject.Object!= null && subObject.Object.GetPwType()!= EObject.TYPE.NONE)
                        {
                            CreateReferencedFeaturePoint(subObject, storage, addedSubObjects);
                        }
                    }
                }
        }

        protected override MsclEngine.Command CreatePrimitiveInternal(PrimitiveState primitiveState)
        {
            // A stored CreationCommand replaces the whole construction for the nominal state; a
            // Measured request gets an empty command, so nothing is created on the measured side.
            if (CreationCommand != null)
            { 
                if (primitiveState == PrimitiveState.Measured)
                    return new MsclEngine.Command();
                else
                    return CreationCommand;
            }

            MsclEngine.Command cmd = new MsclEngine.Command();

            // With two or more sub-objects, the point is built from those sub-objects, and a
            // Measured request again gets an empty command.
            if (SubObjects.Count > 1)
            {
                if (primitiveState == PrimitiveState.Measured)
                {
                    return cmd;
                }
                cmd.Append(MsclEngine.Command.TreeviewObjectSelectNone());
                // After the selection is cleared, every sub-object's name is passed to a
                // name-pattern selection in list order, so all of them feed the from-points
                // construction, not only the first two as for a line.
                Array.ForEach(SubObjects.ToArray(), p => cmd.Append(MsclEngine.Command.TreeviewObjectSelectFrom_Name_Pattern(p.Object.Name)));

                cmd.Append(MsclEngine.Command.FeaturePrimitivePointFrom_Points(Name));
                return cmd;
            }

            // With zero or one sub-object, the point is created directly from Position for the
            // requested state.
            cmd.Append(MsclEngine.Command.FeaturePrimitivePointCreate(
                Position.GetPrimitive(primitiveState).x,
                Position.GetPrimitive(primitiveState).y,
                Position.GetPrimitive(primitiveState).z,
                primitiveState.ToPwString(),
                Name
                ));


            return cmd;
        }


        /// <summary>
        /// Maps the edge-point, centroid and surface-point coordinate names to plain axis names:
        /// CENTROID_Y becomes Y and SURFACE_POINT_Z becomes Z. Any other name, X included, is
        /// returned unchanged.
        /// </summary>
        public static EName ConvertDimensionName(EName dimensionName)
        {
            switch (dimensionName)
            {
                case EName.EDGE_POINT_X:
                case EName.CENTROID_X:
                case EName.SURFACE_POINT_X:
                {
                    return EName.X;
                }
                case EName.EDGE_POINT_Y:
                case EName.CENTROID_Y:
                case EName.SURFACE_POINT_Y:
                {
                    return EName.Y;
                }
                case EName.EDGE_POINT_Z:
                case EName.CENTROID_Z:
                case EName.SURFACE_POINT_Z:
                {
                    return EName.Z;
                }
                default:
                {
                    return dimensionName;
                }
            }
        }

        public override void AfterAllObjectsLoaded(IStorage storage)
        {
            base.AfterAllObjectsLoaded(storage);
            // The same connected-surface-point lookup runs at load time, and here a missing
            // storage object is skipped.
            var connectedSurfacePoint = GetCPVal(ObjectCustomProperties.ConnectedSurfacePoint);
            if (!string.IsNullOrEmpty(connectedSurfacePoint))
            {
                IPwObject subObject = storage.GetObject(connectedSurfacePoint);
                if (subObject != null)
                    RegisterSubObject(subObject);
            }
        }

        public IComparisonPoint ConnectedSurfacePoint
        {
            get
            {
                // A connected surface point is reported only when there is exactly one sub-object
                // and it is an IComparisonPoint; zero or several sub-objects give null.
                if (SubObjects.Count == 1)
                    return SubObjects[0].Object as IComparisonPoint;
                return null;
            }
        }

        public bool IsSymmetryPoint()
        {
            // A null or empty DependencyType gives false; otherwise the check is a
            // case-insensitive match against one construction name.
            return !string.IsNullOrEmpty(DependencyType) && DependencyType.Equals("Point from Average of N Points", StringComparison.InvariantCultureIgnoreCase);
        }

        public bool IsIntersectionPoint()
        {
            // True when DependencyType, ignoring case, equals one of the listed intersection
            // names. For example, "points from intersection of 2 circles" matches, while a null or
            // empty type does not.
            return !string.IsNullOrEmpty(DependencyType) && (DependencyType.Equals("Points from Intersection of Circle and Sphere", StringComparison.InvariantCultureIgnoreCase) ||
                                                             DependencyType.Equals("Point from Intersection of Plane and Cone Axis", StringComparison.InvariantCultureIgnoreCase) ||
                                                             DependencyType.Equals("Point from Intersection of Plane and Cylinder Axis", StringComparison.InvariantCultureIgnoreCase) ||
                                                             DependencyType.Equals("Point from Intersection of Plane and Line Axis", StringComparison.InvariantCultureIgnoreCase) ||
                                                             DependencyType.Equals("Points from Intersection of Line and Circle", StringComparison.InvariantCultureIgnoreCase) ||
                                                             DependencyType.Equals("Points from Intersection of Line and Arc", StringComparison.InvariantCultureIgnoreCase) ||
                                                             DependencyType.Equals("Points from Intersection of Line and Cone", StringComparison.InvariantCultureIgnoreCase) ||
                                                             DependencyType.Equals("Points from Intersection of Line and Cylinder", StringComparison.InvariantCultureIgnoreCase) ||
                                                             DependencyType.Equals("Points from Intersection of Line and Sphere", StringComparison.InvariantCultureIgnoreCase) ||
                                                             DependencyType.Equals("Points from Intersection of 2 Circles", StringComparison.InvariantCultureIgnoreCase) ||
                                                             DependencyType.Equals("Points from Intersection of 2 Arcs", StringComparison.InvariantCultureIgnoreCase)
                                                             );
        }

        public override MsclEngine.Command GetMiddlePointCommand()
        {
            // The middle point is built by selecting this point and making a point from points
            // under MidPointName.
            return TreeviewObjectSelectThisCommand().Append(MsclEngine.Command.FeaturePrimitivePointFrom_Points(MidPointName));
        }
    }
}
