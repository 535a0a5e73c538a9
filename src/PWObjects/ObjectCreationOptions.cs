/*
 * Serializable holder of a parsed flag and a storage reference.
 */
using System;

namespace SYBETRO.PW.PWObjects
{
    [Serializable]
    public class ObjectCreationOptions
    {
        public bool IsParsed { get; set; }
        public IStorage Storage { get; set; }
    }
}
