namespace SYBETRO.PW.PWObjects.Attributes
{
    using System;

    using SYBETRO.PW.PWObjects.Attributes.NomMeasCompare;
    using SYBETRO.Tools;
    using SYBETRO.Tools.ObjectCompare;

    /// <summary>
    /// Defines the primitive states for compare operation
    /// </summary>
    public enum PrimitiveState
    {
        Nominal,
        Measured
    }

    /// <summary>
    /// Extensions for PrimitiveState
    /// </summary>
    public static class PrimitiveStateExtensions
    {
        /// <summary>
        /// Gives the text form of the state; a value outside the enum throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string ToPwString(this PrimitiveState state)
        {
            switch (state)
            {
                case PrimitiveState.Nominal:
                    return "Nominal";
                case PrimitiveState.Measured:
                    return "Measured";
            }

            throw new ArgumentOutOfRangeException("state", state, null);
        }
    }

    /// <summary>
    /// Extensions for compare of values of PW objects.
    /// </summary>
    public static class AttributeExtensions
    {
        /// <summary>
        /// Picks Nominal or Measured by state; any other value throws.
        /// </summary>
        public static T GetPrimitive<T>(this IAttribute<T> attribute, PrimitiveState state)
        {
            switch (state)
            {
                case PrimitiveState.Nominal:
                    return attribute.Nominal;
                case PrimitiveState.Measured:
                    return attribute.Measured;
            }

            throw new ArgumentOutOfRangeException("state", state, null);
        }

        /// <summary>
        /// Sets Nominal or Measured by state; any other value throws and leaves the attribute
        /// unchanged.
        /// </summary>
        public static void SetPrimitive<T>(this IAttribute<T> attribute, PrimitiveState state, T value)
        {
            switch (state)
            {
                case PrimitiveState.Nominal:
                    attribute.Nominal = value;
                    return;
                case PrimitiveState.Measured:
                    attribute.Measured = value;
                    return;
            }

            throw new ArgumentOutOfRangeException("state", state, null);
        }
    }

    public static class ErrorLevelExtensions
    {
        /// <summary>
        /// Gives the display name used in tolerance commands; an unmapped name gives "NONE" rather
        /// than throwing.
        /// </summary>
        public static string ToPwName(this EName e)
        {
            switch (e)
            {
                case EName.X:
                    return "X";
                case EName.Y:
                    return "Y";
                case EName.Z:
                    return "Z";
                case EName.I:
                    return "I";
                case EName.J:
                    return "J";
                case EName.K:
                    return "K";
                case EName.SURFACE_POINT_X:
                    return "Surface Point X";
                case EName.SURFACE_POINT_Y:
                    return "Surface Point Y";
                case EName.SURFACE_POINT_Z:
                    return "Surface Point Z";
                case EName.SRF_3D_POINT_X:
                    return "3D Point X";
                case EName.SRF_3D_POINT_Y:
                    return "3D Point Y";
                case EName.SRF_3D_POINT_Z:
                    return "3D Point Z";
                case EName.MIDPOINT_X:
                    return "Midpoint X";
                case EName.MIDPOINT_Y:
                    return "Midpoint Y";
                case EName.MIDPOINT_Z:
                    return "Midpoint Z";
                case EName.CENTROID_X:
                    return "Centroid X";
                case EName.CENTROID_Y:
                    return "Centroid Y";
                case EName.CENTROID_Z:
                    return "Centroid Z";
                case EName.EDGE_POINT_X:
                    return "Edge Point X";
                case EName.EDGE_POINT_Y:
                    return "Edge Point Y";
                case EName.EDGE_POINT_Z:
                    return "Edge Point Z";
                case EName.X_DISTANCE:
                    return "X Distance"; //starts with capital letter
                case EName.Y_DISTANCE:
                    return "Y Distance";
                case EName.Z_DISTANCE:
                    return "Z Distance";
                case EName.DIAMETER:
                    return "Diameter";
                case EName.TAPER_ANGLE_1:
                    return "Taper Angle 1";
                case EName.LENGTH:
                    return "Length";
                case EName.WIDTH:
                    return "Width";
                case EName.NORMAL_DIST:
                    return "Normal Distance";
                case EName.FLUSH:
                    return "Flush";
                case EName.GAP:
                    return "Gap";
                case EName.RAD_A:
                    return "A Rad";
                case EName.RAD_B:
                    return "B Rad";
                case EName.EDGE_DISTANCE:
                    return "Edge Distance";
                case EName.DIST_3D:
                    return "3D Distance";
                case EName.MAJOR_DIAMETER:
                    return "Major Diameter";
                case EName.MINOR_DIAMETER:
                    return "Minor Diameter";
                case EName.SURFACE_DISTANCE:
                    return "Surface Distance";
                case EName.ANGLE_3D_1:
                    return "3D Angle 1";
                case EName.ANGLE_3D:
                    return "3D Angle";
                case EName.X_Y_Angle:
                    return "X/Y Angle";
                case EName.Y_Z_Angle:
                    return "Y/Z Angle";
                case EName.Z_X_Angle:
                    return "Z/X Angle";
                case EName.CUSTOM_VALUE:
                    return "Custom";
                default:
                    return "NONE";
            }
        }

        /// <summary>
        /// Only the three plane angles drop the slash, for example "X/Y Angle" becomes "XY Angle";
        /// every other name is the same as ToPwName.
        /// </summary>
        public static string ToPwCommandProperName(this EName e)
        {
            switch (e)
            {
                case EName.X_Y_Angle:
                    return "XY Angle";
                case EName.Y_Z_Angle:
                    return "YZ Angle";
                case EName.Z_X_Angle:
                    return "ZX Angle";
                default:
                    return e.ToPwName();
            }
        }
    }
}
