namespace SYBETRO.PW.PWObjects
{
	/// <summary>
	/// A feature object of the application; it may be built from sub-objects.
	/// </summary>
	public interface IPwFeature : IPwObject
	{
	}
}
