// Replacement of the maker's tools library, written from this project's calls (SYBETRO.PW): the shared texts.
namespace SYBETRO.Tools.Properties
{
    public static class Resources
    {
        public static string ComparisonPoint => "Comparison point";
        public static string TrimPoint => "Trim point";
        /// <summary>{0} type, {1} name, {2} normal in the host, {3} nominal normal.</summary>
        public static string WrnChangedSurfNormal => "{0} '{1}': the surface normal in the host ({2}) differs from the nominal one ({3}); it is not changed.";
        /// <summary>{0} name.</summary>
        public static string WrnChangedCrossSection => "Cross section '{0}' could not be updated.";
        /// <summary>{0} name, {1} normal in the host, {2} nominal normal.</summary>
        public static string ErrChangedCrossSectionNormal => "The normal of cross section '{0}' cannot be changed: host ({1}), nominal ({2}).";
        /// <summary>{0} name, {1} edge vector in the host, {2} nominal edge vector.</summary>
        public static string WrnChangedEdgeVector => "Trim point '{0}': the edge vector in the host ({1}) differs from the nominal one ({2}); it is not changed.";
    }
}
