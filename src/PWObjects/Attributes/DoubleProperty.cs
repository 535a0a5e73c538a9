/*
 * Exposes a double attribute read from the application. On a read request, the supplied delegate
 * builds the command and hands out the MDbl that receives the value. The property then subscribes
 * to that value's change event and copies each new value into Nominal or Measured.
 */
namespace SYBETRO.PW.PWObjects.Attributes
{
    using System;

    using MsclEngine;

    [Serializable]
    public partial class DoubleProperty : Property<double>
    {
        /// <summary>
        /// nominal selects which state the command reads; val is the value object whose change
        /// events feed this property, and it may be null.
        /// </summary>
        public delegate Command GetCommandDelegate(bool nominal, out MDbl val);

        public GetCommandDelegate GetCommand;

        /// <summary>
        /// Created without a parent or delegate, so the instance is not registered and
        /// ValueCommandGet returns null.
        /// </summary>
        internal DoubleProperty(double nominal, double measured)
        {
            Nominal = nominal;
            Measured = measured;
        }

        /// <summary>
        /// Parameter can be of anu type(<see cref="Hole"/>, header property etc.).
        /// </summary>
        /// <param name="parent">Parent object containing the property</param>
        /// <param name="propName">Name of the property</param>
        /// <param name="get_command">Function that returns command as defined in <see cref="GetCommandDelegate"/> e.g CL_Holes_getMajorDiameter</param>
        public DoubleProperty(IPwObject parent, String propName, GetCommandDelegate get_command)
            : base(parent, propName)
        {
            Name = new string[1];
            Name[0] = propName;
            GetCommand = get_command;
            m_Parent.RegisterProperty(this);
        }

        /// <summary>
        /// Each call subscribes again to the value it gets back; when val is null, the command is
        /// still returned but no update will reach the property.
        /// </summary>
        protected override Command ValueCommandGet(bool nominal)
        {
            if (this.GetCommand == null)
                return null;

            MDbl val;
            var get = new Command(this.GetCommand(nominal, out val));
            if (val != null)
            {
                if (nominal)
                {
                    val.EventValueChanged += this.OnValNomChanged;
                    return get;
                }

                val.EventValueChanged += this.OnValMeasChanged;
            }
            return get;
        }

        private void OnValMeasChanged(ValueChangedEventArgs<double> e)
        {
            Measured = e.NewValue;
        }

        private void OnValNomChanged(ValueChangedEventArgs<double> e)
        {
            Nominal = e.NewValue;
        }

        public override string GetName()
        {
            return this.Name[0];
        }

        #region Overrides

        public override double Nominal { get; set; }

        public override double Measured { get; set; }

        public override string[] Name { get; set; }

        #endregion 
    }
}
