/*
 * Uses the same read pattern as the double property, for int. The delegate builds the command and
 * returns the MInt whose changes are copied into Nominal or Measured.
 */
namespace SYBETRO.PW.PWObjects.Attributes
{
    using System;

    using MsclEngine;

    [Serializable]
    public partial class IntProperty : Property<int>
    {
        public delegate Command GetCommandDelegate(bool nominal, out MInt val);

        public GetCommandDelegate GetCommand;

        /// <summary>
        /// Created without a parent or delegate, so nothing is registered and ValueCommandGet
        /// returns null.
        /// </summary>
        internal IntProperty(int nominal, int measured)
        {
            Nominal = nominal;
            Measured = measured;
        }

        /// <summary>
        /// Parameter can be of anu type(<see cref="Hole"/>, header property etc.).
        /// </summary>
        /// <param name="parent">Parent object containing the property</param>
        /// <param name="prop_name">Name of the property</param>
        /// <param name="get_command">Function that returns command as defined in <see cref="GetCommandDelegate"/> e.g. CL_Holes_getMajorDiameter</param>
        public IntProperty(IPwObject parent, string prop_name, GetCommandDelegate get_command)
            : base(parent, prop_name)
        {
            // Name holds only the property name, and GetName returns it.
            Name = new string[1];
            Name[0] = prop_name;
            GetCommand = get_command;
            m_Parent.RegisterProperty(this);
        }

        /// <summary>
        /// Returns null when no delegate is set. Otherwise it wraps the delegate's command in a new
        /// Command and subscribes to the returned MInt for the requested state, adding a new
        /// subscription on every call.
        /// </summary>
        protected override Command ValueCommandGet(bool nominal)
        {
             if (GetCommand == null)
                return null;

            MInt val;
            var get = new Command(GetCommand(nominal, out val));

            if (nominal)
                val.EventValueChanged += OnValNomChanged;
            else
                val.EventValueChanged += OnValMeasChanged;

            return get;
        }

        private void OnValMeasChanged(ValueChangedEventArgs<int> e)
        {
           Measured = e.NewValue;
        }

        private void OnValNomChanged(ValueChangedEventArgs<int> e)
        {
            Nominal = e.NewValue;
        }

        public override string GetName()
        {
            return Name[0];
        }

        #region Overrides

        public override int Nominal { get; set; }

        public override int Measured { get; set; }

        public override string[] Name { get; set; }

        #endregion 

    }
}
