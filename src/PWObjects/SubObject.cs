/*
 * Holds a named link to another object, resolves it lazily by name through the parent's StorageBox
 * and caches the result.
 */
using System;
using System.Diagnostics;

namespace SYBETRO.PW.PWObjects
{
    [Serializable]
    [DebuggerDisplay("{Object}")]
    public class SubObject
    {
        private IPwObject _object;
        public string Name;
        private IPwObject _parent;

        public IPwObject Object
        {
            get
            {
                // A null parent or a failed lookup leaves the cache null, so the lookup is tried
                // again on the next read.
                if (_object == null)
                {
                    _object = _parent?.StorageBox.GetObject(Name);
                }
                return _object;
            }
            set => _object = value;
        }

        public SubObject()
        {
        }

        public SubObject(string name, IPwObject parent)
        {
            Name = name;
            _parent = parent;
        }

        public SubObject(IPwObject o, IPwObject parent)
        {
            // o must not be null, because its Name is read straight away.
            Object = o;
            Name = o.Name;
            _parent = parent;
        }

        public void Insert(IPwObject obj)
        {
            // The current target is read and wrapped under obj before this entry is repointed to
            // obj. Swapping the order would make obj hold a link to itself.
            obj.SubObjects.Add(new SubObject(Object, obj));
            Name = obj.Name;
            Object = obj;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
