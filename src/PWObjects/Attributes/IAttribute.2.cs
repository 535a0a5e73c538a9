using MsclEngine;
using SYBETRO.Tools.Math;

namespace SYBETRO.PW.PWObjects.Attributes
{
    public enum EName
    {
        /// <summary>
        /// NONE is -1 so that X starts at zero; inserting or reordering members shifts the numeric
        /// value of every member after it.
        /// </summary>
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
        /// CUSTOM_VALUE is kept last, so new names should go above it.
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
        /// X, Y and Z expose each axis as its own dimension with its own nominal, measured value,
        /// tolerance and flags.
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
        /// Returns the per-axis dimensions as an array, so callers can loop over the axes instead
        /// of reading X, Y and Z one by one.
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
        /// Tells whether the dimension is proper for the given state, so nominal and measured
        /// values can be judged separately.
        /// </summary>
        bool IsProper(PrimitiveState state);

    }


    /// <summary>
    /// Chooses which side of an attribute is meant: the nominal value or the measured one.
    /// </summary>
    public enum PrimitiveState
    {
        Nominal,
        Measured
    }



    /// <summary>
    /// Objects are read and written through macro commands, so reading and writing a type should
    /// use matching command pairs.
    /// </summary>
    public interface IPwIO
    {
        //implementation to write the object itself to a .pmc file
        Command GetWriteCmd();

        //implementation to read the object itself from a .pmc file
        Command GetReadCmd();
    }
}
