/*
 * Exposes a distance both as a 3D dimension and as a scalar.
 */
using SYBETRO.Tools;
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface IDistance : IPwObject
	{
		IDimension3D Distance { get; }
		IDimension<double> Distance3D { get; }
	}
}
