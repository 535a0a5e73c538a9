/*
 * Compares the nominal against the measured vector of one Vec3D attribute, choosing the xyz or ijk
 * comparer from the property name, and can copy measured into nominal.
 */
using System;
using System.Reflection;
using SYBETRO.Tools.ObjectCompare;

namespace SYBETRO.PW.PWObjects.Attributes.NomMeasCompare
{
    public class Vec3DAttributeNomMeasComparer : INomMeasComparer
    {

        private readonly IComparer _xyzComparer;
        private readonly IComparer _ijkComparer;

        public Vec3DAttributeNomMeasComparer(double deviation = 1E-05)
        {
            _xyzComparer = new Vec3DComparer(Vec3DComparer.Usage.XyzProperties, deviation);
            _ijkComparer = new Vec3DComparer(Vec3DComparer.Usage.IjkProperties, deviation);
        }

        public void Compare(object propValue, string propertyName, SYBETRO.Tools.ObjectCompare.ObjectComparerResult result)
        {
            // Callers must pass a value that IsMatch accepted, since a null att throws on Nominal
            // below.
            var att = propValue as IAttribute<SYBETRO.Tools.Math.Vec3D>;
            IComparer comp = _xyzComparer;
            if (Vec3DComparer.IsIjkProperty(propertyName))
            {
                comp = _ijkComparer;
            }

            comp.Compare(att.Nominal, att.Measured, result, new PropertyPath(), propertyName);
        }

        /// <summary>
        /// Overwrites Nominal with Measured; propertyName and result are not used.
        /// </summary>
        public void ApplyMeasToNom(object propValue, string propertyName, SYBETRO.Tools.ObjectCompare.ObjectComparerResult result)
        {
            (propValue as IAttribute<SYBETRO.Tools.Math.Vec3D>).Nominal = (propValue as IAttribute<SYBETRO.Tools.Math.Vec3D>).Measured;

        }

        /// <summary>
        /// Uses IsAssignableFrom, so properties typed as any implementation of the interface match
        /// as well.
        /// </summary>
        public bool IsMatch(PropertyInfo pi)
        {
            return typeof(IAttribute<SYBETRO.Tools.Math.Vec3D>).IsAssignableFrom(pi.PropertyType);
        }
    }
}
