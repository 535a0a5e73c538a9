/*
 * Builds an in-memory storage whose factory points back at it, then adds comparison points that
 * share a fixed nominal x and z, differ only in y, and optionally carry a value under OprString.
 */
using SYBETRO.PW.PWObjects;
using SYBETRO.Tools.Math;

namespace SYBETRO.PW.Tests
{
    /// <summary>Objects built through the library's factory and filled with nominal values, as a plan parser does.</summary>
    public static class Objects
    {
        public static CD3DClass Storage()
        {
            var storage = new CD3DClass();
            // The factory's creation options name this same storage.
            storage.ObjectsFactory = new PwObjectsFactory { CreationOptions = new ObjectCreationOptions { Storage = storage } };
            return storage;
        }

        public static IComparisonPoint Cp(this CD3DClass storage, string name, double y, string opr = null)
        {
            var cp = storage.GetOrCreateComparisonPoint(name);
            // Cp("A", 5) gives a nominal of (100, 5, 30).
            cp.Position.Nominal = new Vec3D(100, y, 30);
            if (opr != null)
                cp.SetCPVal(CustomProperties.ObjectCustomProperties.OprString, opr);
            return cp;
        }
    }
}
