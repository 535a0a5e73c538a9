namespace SYBETRO.PW.PWObjects
{
	/// <summary>
	/// A hemmed edge is an edge comparison point like a trim point.
	/// </summary>
	public interface
		IHemmedEdge : ITrimPoint, IComparisonPoint, IPwObject, IPositionObject, IDistance3dObject, INormalDirObject
	{
	}
}
