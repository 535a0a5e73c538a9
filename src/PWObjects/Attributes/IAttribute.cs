/*
 * Defines the shared attribute contracts and helpers. These are the nominal/measured state enum
 * and accessors that pick Nominal or Measured by state, plus the EName dimension names and their
 * PW text forms. The file also declares interfaces for attributes, one- and three-component
 * dimensions, and objects that produce read and write commands.
 */
namespace SYBETRO.PW.PWObjects.Attributes
{
    using System;

    using SYBETRO.PW.PWObjects.Attributes.NomMeasCompare;
    using MsclEngine;
    using SYBETRO.Tools;
    using SYBETRO.Tools.Math;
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
        /// Returns the text form of a state; any value outside the two members, such as
        /// (PrimitiveState)5, throws ArgumentOutOfRangeException.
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
        /// Lets callers read either state through one path, e.g. PrimitiveState.Measured returns
        /// attribute.Measured; an undefined state throws.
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
        /// Writes value into the slot chosen by state and returns at once; an undefined state
        /// throws without changing the attribute.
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

    /// <summary>
    /// Holds conversions of EName to the text PW uses for dimension names.
    /// </summary>
    public static class ErrorLevelExtensions
    {
        /// <summary>
        /// Unlisted values, including NONE and any cast integer outside the enum, fall through to
        /// "NONE"; Dim3D.WriteTolerancesTo uses this text for each component.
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
        /// Matches ToPwName except for the three plane angles, which drop the slash: X_Y_Angle
        /// gives "X/Y Angle" from ToPwName but "XY Angle" here.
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

    /// <summary>
    /// NONE is fixed at -1, so X is 0 and each later member is one more; inserting a member shifts
    /// the numeric value of every member after it.
    /// </summary>
    public enum EName
    {
        NONE = -1,
        X,
        Y,
        Z,
        I,
        J,
        K,
        SURFACE_POINT_X,
        SURFACE_POINT_Y,
        SURFACE_POINT_Z,
        SRF_3D_POINT_X,
        SRF_3D_POINT_Y,
        SRF_3D_POINT_Z,
        MIDPOINT_X,
        MIDPOINT_Y,
        MIDPOINT_Z,
        CENTROID_X,
        CENTROID_Y,
        CENTROID_Z,
        EDGE_POINT_X,
        EDGE_POINT_Y,
        EDGE_POINT_Z,
        X_DISTANCE,
        Y_DISTANCE,
        Z_DISTANCE,
        DIAMETER,
        TAPER_ANGLE_1,
        LENGTH,
        WIDTH,
        NORMAL_DIST,
        FLUSH,
        GAP,
        RAD_A,
        RAD_B,
        EDGE_DISTANCE,
        DIST_3D,
        MAJOR_DIAMETER,
        MINOR_DIAMETER,
        SURFACE_DISTANCE,
        ANGLE_3D_1,
        ANGLE_3D,
        X_Y_Angle,
        Y_Z_Angle,
        Z_X_Angle,

        /// <summary>
        /// Last member, mapped by ToPwName to "Custom".
        /// </summary>
        CUSTOM_VALUE
    }
	/// <summary>
	/// Interface to generically describe a PolyWorks attribute (e.g. measurement)
	/// </summary>
	public interface IAttribute<T>:IMeasured<T>
	{
		/// <summary>
		/// The nominal value
		/// </summary>
		T Nominal
		{
			get;
			set;
		}
	}
    
    /// <summary>
    /// Interface for dimensions that have x,y and z components (e.g. Hole)
    /// </summary>
    public interface IDimension3D : IDimension<Vec3D>, IMeasured<Vec3D>, IPwIO
    {
        /// <summary>
        /// One component of the vector as a double dimension; Dim3D refreshes its cached component
        /// from the vectors on each read.
        /// </summary>
        IDimension<double> X
        {
            get;
        }
        IDimension<double> Y
        {
            get;
        }
        IDimension<double> Z
        {
            get;
        }
        /// <summary>
        /// Returns X, Y and Z in that order.
        /// </summary>
        IDimension<double>[] ToArray();
    }

    /// <summary>
    /// Interface to describe a 2d, 3d or multiple dimension measurement
    /// </summary>
    /// <typeparam name="T">The type of the dimension</typeparam>
    public interface IDimension<T> : IAttribute<T>, IPwIO
    {

        /// <summary>
        /// The name of the of the dimension (X,Y,Z,...)
        /// </summary>
        EName[] Name { get; set; }

        /// <summary>
        /// Upper and lower tolerance for the dimension
        /// </summary>
        DimensionToleranceBase<T> Tolerance { get; set; }

        /// <summary>
        /// Flags that describe the dimension
        /// </summary>
        DimFlag Flags { get; set; }

        /// <summary>
        /// Reports whether all values of the given state are set; Dim3D treats Double.MaxValue
        /// components as unset.
        /// </summary>
        bool IsProper(PrimitiveState state);

    }





    /// <summary>
    /// Property builds its read command only for the states the parent reports having, and takes
    /// its write command from ValueCommandSet.
    /// </summary>
    public interface IPwIO
    {
        //implementation to write the object itself to a .pmc file
        Command GetWriteCmd();

        //implementation to read the object itself from a .pmc file
        Command GetReadCmd();
    }
}
