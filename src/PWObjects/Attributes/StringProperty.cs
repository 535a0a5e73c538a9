/*
 * A string attribute that is only read from the application. Its delegate builds the read command
 * and hands out the MString whose changes update Nominal or Measured. ValueCommandSet returns
 * null, so GetWriteCmd gets nothing from this property.
 */
namespace SYBETRO.PW.PWObjects.Attributes
{
    using System;

    using MsclEngine;

    using SYBETRO.Tools;

    [Serializable]
    public class StringProperty : Property<string>
    {
        public delegate Command GetCommandDelegate(bool nominal, out MString val);

        public GetCommandDelegate GetCommand;

        public StringProperty(IPwObject parent, string prop_name, GetCommandDelegate get_command)
            : base(parent, prop_name)
        {
            GetCommand = get_command;
            // ValueCommandGet here calls the delegate without a null check, unlike the double and
            // int properties, so the delegate is asserted at construction.
            SYBETROTools.Assert(GetCommand != null);
            Name = new String[1];
            Name[0] = prop_name;

            // Registration is skipped when there is no parent.
            if (m_Parent != null)
                m_Parent.RegisterProperty(this);
        }

        public override string Nominal { get; set; }

        public override string Measured { get; set; }

        public override string[] Name { get; set; }

        /// <summary>
        /// For nominal, NominalValChanged is subscribed, otherwise MeasuredValChanged; each call
        /// adds a new subscription.
        /// </summary>
        protected override Command ValueCommandGet(bool nominal)
        {
            MString val;
            var get = new Command(GetCommand(nominal, out val));

            if (nominal)
            {
                val.EventValueChanged += NominalValChanged;
                return get;
            }

            val.EventValueChanged += MeasuredValChanged;

            return get;
        }

        void NominalValChanged(ValueChangedEventArgs<string> e)
        {
            this.Nominal = e.NewValue;
        }

        void MeasuredValChanged(ValueChangedEventArgs<string> e)
        {
            this.Measured = e.NewValue;
        }

        protected override Command ValueCommandSet(bool nominal)
        {
            return null;
        }

        public override string GetName()
        {
            return this.Name[0];
        }
    }
}
