namespace SYBETRO.PW.PWObjects
{
	/// <summary>
	/// Tolerance types of the csv tolerances; -1 stands for no type and is not one of them.
	/// </summary>
	public static class PWCSV
	{
		public enum EquationOp
		{
			TolTypeX,
			TolTypeY,
			TolTypeZ,
			TolTypeSurfaceDistance,
			TolTypeDiameter,
			TolTypeLength,
			TolTypeDistance3D,
			TolTypePoint
		}
	}
}
