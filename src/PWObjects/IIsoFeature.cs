/*
 * Lets a feature flag itself inner and build an iso command, returning the value through an out
 * MString.
 */
using MsclEngine;

namespace SYBETRO.PW.PWObjects
{
	public interface IIsoFeature
	{
		bool IsInner { get; set; }
		Command GetIsoCommand(bool nominal, out MString val);
	}
}
