using System;

namespace SYBETRO.PW
{
    internal static class Const
    {
        /// <summary>
        /// Objects last updated by an older version of this library are read with a temporary
        /// dimensional control, so that the limits of all their dimensions are read.
        /// </summary>
        public static readonly Version DimensionsExportVersion = new Version(1, 0);
    }
}
