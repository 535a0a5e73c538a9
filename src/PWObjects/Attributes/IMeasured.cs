namespace SYBETRO.PW.PWObjects.Attributes
{
	/// <summary>
	/// Interface to generically describe a measured attribute
	/// </summary>
	public interface IMeasured<T>
	{
		/// <summary>
		/// The measured value
		/// </summary>
		T Measured
		{
			// Holds the measured value, which is compared against or copied onto the nominal
			// value.
			get;
			set;
		}

	}
}
