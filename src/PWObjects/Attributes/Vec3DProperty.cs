/*
 * A three-component property read from the application. The delegate builds one command for the
 * requested state and hands out three MDbl values, whose change events write the i, j and k
 * components of Nominal or Measured. Name holds one suffixed name per component, while GetName
 * returns the plain name.
 */
namespace SYBETRO.PW.PWObjects.Attributes
{
    using SYBETRO.Tools;
    using SYBETRO.Tools.Math;

    using MsclEngine;

    using System;

    [Serializable]
    public partial class Vec3DProperty : Property<Vec3D>
    {
        /// <summary>
        /// x, y and z receive the values for the i, j and k components, in that order.
        /// </summary>
        public delegate Command GetCommandDelegate(bool nominal, out MDbl x, out MDbl y, out MDbl z);

        public GetCommandDelegate GetCommand;

        /// <summary>
        /// Plain property name for GetName, since Name holds only the suffixed forms.
        /// </summary>
        private string m_Name;

        /// <summary>
        /// Also used by the explicit conversion below; with no parent and no delegate, nothing is
        /// registered and ValueCommandGet returns null.
        /// </summary>
        internal Vec3DProperty(Vec3D nominal, Vec3D measured)
        {
            Nominal = nominal;
            Measured = measured;
        }

        /// <param name="parent">Parent object containing the property</param>
        /// <param name="prop_name">Property name</param>
        /// <param name="get_command">Function that returns <see cref="Command"/> for getting the 3x coordinates for Nominal and Measured state.</param>
        public Vec3DProperty(IPwObject parent, string prop_name, GetCommandDelegate get_command)
            : base(parent, prop_name)
        {
            GetCommand = get_command;
            SYBETROTools.Assert(GetCommand != null, "Property delegate is not set for...");

            m_Name = prop_name;

            // For prop_name "Offset" this gives "Offset i", "Offset j" and "Offset k".
            Name = new String[3] { prop_name + " i", prop_name + " j", prop_name + " k" };

            if (m_Parent != null)
                m_Parent.RegisterProperty(this);
            // Both vectors start at the Double.MaxValue unset marker, so the component handlers
            // always have a vector to write into.
            Nominal = new Vec3D(Double.MaxValue);
            Measured = new Vec3D(Double.MaxValue);
        }

        protected override Command ValueCommandGet(bool nominal)
        {
            if (this.GetCommand == null)
                return null;

            MDbl x;
            MDbl y;
            MDbl z;

            // Each call subscribes to the three values from that call: Nominal handlers for a
            // nominal read, Measured handlers otherwise.
            var get = new Command(GetCommand(nominal, out x, out y, out z));
            if (nominal)
            {
                x.EventValueChanged += OnIValNomChanged;
                y.EventValueChanged += OnJValNomChanged;
                z.EventValueChanged += OnKValNomChanged;
                return get;
            }

            x.EventValueChanged += OnIValMeasChanged;
            y.EventValueChanged += OnJValMeasChanged;
            z.EventValueChanged += OnKValMeasChanged;

            return get;
        }

        /// <summary>
        /// Writes through the Nominal property, so a vector assigned later still receives updates.
        /// </summary>
        void OnIValNomChanged(ValueChangedEventArgs<double> e)
        {
            Nominal.i = e.NewValue;
        }

        void OnJValNomChanged(ValueChangedEventArgs<double> e)
        {
            Nominal.j = e.NewValue;
        }

        void OnKValNomChanged(ValueChangedEventArgs<double> e)
        {
            Nominal.k = e.NewValue;
        }

        void OnIValMeasChanged(ValueChangedEventArgs<double> e)
        {
            Measured.i = e.NewValue;
        }

        void OnJValMeasChanged(ValueChangedEventArgs<double> e)
        {
            Measured.j = e.NewValue;
        }

        void OnKValMeasChanged(ValueChangedEventArgs<double> e)
        {
            Measured.k = e.NewValue;
        }

        public override string GetName()
        {
            return m_Name;
        }

        #region overrides

        public override Vec3D Nominal { get; set; }
        public override Vec3D Measured { get; set; }

        public override string[] Name { get; set; }
        
        #endregion 

        /// <summary>
        /// Copies Nominal and Measured as given; the result has no parent, name or delegate, so it
        /// is not registered and produces no read command.
        /// </summary>
        public static explicit operator Vec3DProperty(SimpleAttribute<Vec3D> simpleVec3dAttr)
        {
            return new Vec3DProperty(simpleVec3dAttr.Nominal, simpleVec3dAttr.Measured);
        }
    }
}
