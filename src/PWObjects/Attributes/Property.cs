namespace SYBETRO.PW.PWObjects.Attributes
{
    using MsclEngine;

    using System;
    using System.Diagnostics;

    using SYBETRO.Tools;

    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    public abstract class Property<T> : IProperty<T>
    {
        protected IPwObject m_Parent;

        internal Property()
        {
            
        }

        /// <summary>
        /// Operation property
        /// </summary>
        ///<param name="parent">Owner of this property</param>
        ///<param name="property_name">Property name for PW (P.E.C.A.)</param>
        public Property(IPwObject parent, string property_name)
        {
            // The assertions report a bad name or parent, but construction still continues.
            m_Parent = parent;
            SYBETROTools.Assert(!String.IsNullOrEmpty(property_name), "Property name is null or empty");
            SYBETROTools.Assert(this.m_Parent != null, "Object is null, could not initialize property");
        }

        /// <summary>
        /// Nominal is written before Measured; null parts go straight to Append.
        /// </summary>
        public Command GetWriteCmd()
        {
            Command write = new Command();
            write.Append(this.ValueCommandSet(true));
            write.Append(this.ValueCommandSet(false));
            return write;
        }

        /// <summary>
        /// Only the states the parent has are read, so a parent with neither gives an empty
        /// command.
        /// </summary>
        public Command GetReadCmd()
        {
            Command read = new Command();
            if (m_Parent.HasNominal)
                read.Append(this.ValueCommandGet(true));
            if (m_Parent.HasMeasured)
                read.Append(this.ValueCommandGet(false));

            return read;
        }

        protected abstract Command ValueCommandGet(bool nominal);

        /// <summary>
        /// Properties are read from the application only, so by default there is nothing to write.
        /// </summary>
        protected virtual Command ValueCommandSet(bool nominal)
        {
            return null;
        }

        public abstract string GetName();

        public abstract T Nominal { get; set; }
        public abstract T Measured { get; set; }

        public abstract string[] Name { get; set; }

        #region Debugger

        System.String DebuggerDisplay
        {
            get { return this.GetName(); }
        }
        #endregion

        #region Operators
        
        /// <summary>
        /// Sets the values in this property to the values in <paramref name="fromProperty"/>.
        /// </summary>
        public void CopyFrom(IProperty<T> fromProperty)
        {
            // Copies the values only; names, parent and delegate are kept.
            Nominal = fromProperty.Nominal;
            Measured = fromProperty.Measured;
        }
    
        #endregion
    }
}
