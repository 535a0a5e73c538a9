/*
 * Declares the callback shape for dimension changes: one generic event-args argument, no result.
 */
using SYBETRO.Tools;
using SYBETRO.Tools.Math;
using MsclEngine;

namespace SYBETRO.PW.PWObjects.Attributes
{
	public delegate void DimensionChangedEventHandler<T>(DimensionChangedEventArgs<T> e);
}
