/*
 * Plain nominal and measured holders with no link to host commands: SimpleAttribute stores two
 * values of any type, while SimpleDimension starts both values at new T() and adds name, tolerance
 * and flags.
 */
using System;
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools.Math;
using SYBETRO.Tools.ObjectCompare;
using MsclEngine;

namespace SYBETRO.PW.PWObjects
{
    public class SimpleAttribute<T> : IAttribute<T>
    {
        public T Nominal { get; set; }
        public T Measured { get; set; }
    }
    [Serializable]
    public class SimpleDimension<T> : IDimension<T> where T : IEquatable<T>, new()
    {
        public T Nominal { get; set; } = new T();
        public T Measured { get; set; } = new T();
        /// <summary>
        /// Returns no command, so callers receive null and nothing is read or written.
        /// </summary>
        public Command GetWriteCmd()
        {
            return null;
        }

        public Command GetReadCmd()
        {
            return null;
        }

        public EName[] Name { get; set; }
        public DimensionToleranceBase<T> Tolerance { get; set; }

        public bool IsProper(PrimitiveState state)
        {
            throw new NotImplementedException();
        }

        public DimFlag Flags { get; set; }
    }
}
