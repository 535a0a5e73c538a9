/*
 * Holds a three-component dimension as Vec3D nominal, measured and tolerance vectors, with one
 * EName per component, and keeps those vectors in step with values read from the application.
 * AppendEventHandlers subscribes per-component handlers to three SDimensionWrapper entries. Each
 * handler writes one component of Nominal, Measured or a tolerance bound. The X, Y and Z views
 * copy the current components into cached Dim objects each time they are read. WriteTolerancesTo
 * splits the vector tolerance into per-component tolerance entries, pairing Name[i] with index i.
 * All vectors start at Double.MaxValue, which IsProper treats as unset.
 */
namespace SYBETRO.PW.PWObjects.Attributes
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;

    using SYBETRO.Tools;
    using SYBETRO.Tools.Math;

    using MsclEngine;

    /// <summary>
    /// 3-dimensional value (<see cref="Vec3D"/>) generating and proper formating of commands necessary for processing of the vector of 3 values in PW (P.E.C.A.).
    /// Vec3D is valid if it has both three values Nominal and Measured set.
    /// </summary>
    /// <remarks>
    /// The order of words in the name of the class is _MOSTLY_ deliberate (This is ordered in such way that classes will appear together in a list.)
    /// </remarks>
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    public sealed class Dim3D : DimBase<Vec3D>, IDimension3D
    {
        /// <summary>
        /// Cached per-component dimensions, built once in the constructor; the X, Y and Z getters
        /// overwrite their values on every read and return the same instance each time.
        /// </summary>
        private Dim m_X;
        private Dim m_Y;
        private Dim m_Z;

        public IDimension<double> X
        {
            get
            {
                // Nominal is copied unconditionally, while Measured and each tolerance bound are
                // copied only when non-null, so a null vector leaves the previous value in m_X.
                m_X.Nominal = Nominal.x;
                if (Measured != null)
                    m_X.Measured = Measured.x;
                if (Tolerance.Lower != null)
                    m_X.Tolerance.Lower = Tolerance.Lower.x;
                if (Tolerance.Upper != null)
                    m_X.Tolerance.Upper = Tolerance.Upper.x;
                // A new one-element array holds only this component's name, e.g. X for a Dim3D
                // built with (X, Y, Z).
                m_X.Name = new[] { Name[0] };
                return m_X;
            }
        }

        public IDimension<double> Y
        {
            get
            {
                // Same steps as X, using component y and Name[1].
                m_Y.Nominal = Nominal.y;
                if (Measured != null)
                    m_Y.Measured = Measured.y;
                if (Tolerance.Lower != null)
                    m_Y.Tolerance.Lower = Tolerance.Lower.y;
                if (Tolerance.Upper != null)
                    m_Y.Tolerance.Upper = Tolerance.Upper.y;
                m_Y.Name = new[] { Name[1] };
                return m_Y;
            }
        }

        public IDimension<double> Z
        {
            get
            {
                // Same steps as X, using component z and Name[2].
                m_Z.Nominal = Nominal.z;
                if (Measured != null)
                    m_Z.Measured = Measured.z;
                if (Tolerance.Lower != null)
                    m_Z.Tolerance.Lower = Tolerance.Lower.z;
                if (Tolerance.Upper != null)
                    m_Z.Tolerance.Upper = Tolerance.Upper.z;
                m_Z.Name = new[] { Name[2] };
                return m_Z;
            }
        }

        /// <summary>
        /// Reads each getter in turn, so all three cached views are refreshed before a new array is
        /// returned.
        /// </summary>
        public IDimension<double>[] ToArray()
        {
            return new IDimension<double>[3] { X, Y, Z };
        }

        /// <summary>
        /// The vectors are set before m_X, m_Y and m_Z are created because those constructors read
        /// their components; each Dim gets the four handlers for its own component. Registration
        /// with the parent comes last and is skipped when parent is null.
        /// </summary>
        public Dim3D(EName x_name, EName y_name, EName z_name, IPwObject parent, DimFlag flags = DimFlag.DEFAULT) : base(parent, flags)
        {
            Name = new EName[3] { x_name, y_name, z_name };
            // Double.MaxValue marks every component as unset, which IsProper checks against.
            Nominal = new Vec3D(Double.MaxValue);
            Measured = new Vec3D(Double.MaxValue);
            Tolerance = new Dimension3dTolerance(new Vec3D(Double.MaxValue), new Vec3D(Double.MaxValue));
            m_X = new Dim(Nominal.x, Measured.x, Tolerance.Lower.x, Tolerance.Upper.x, Parent, OnNomXChanged, OnMeasXChanged, OnLowerTolXChanged, OnUpperTolXChanged);
            m_Y = new Dim(Nominal.y, Measured.y, Tolerance.Lower.y, Tolerance.Upper.y, Parent, OnNomYChanged, OnMeasYChanged, OnLowerTolYChanged, OnUpperTolYChanged);
            m_Z = new Dim(Nominal.z, Measured.z, Tolerance.Lower.z, Tolerance.Upper.z, Parent, OnNomZChanged, OnMeasZChanged, OnLowerTolZChanged, OnUpperTolZChanged);
            Parent?.RegisterDimension(this);
        }

        public override Vec3D Nominal { get; set; }
        public override Vec3D Measured { get; set; }

        /// <summary>
        /// Checks only the vector that matches state, and one unset component fails it: Nominal (1,
        /// 2, MaxValue) gives false for Nominal whatever Measured holds.
        /// </summary>
        public override bool IsProper(PrimitiveState state)
        {
            if ((state == PrimitiveState.Nominal) && (!Nominal.x.Equals(Double.MaxValue))
                && (!Nominal.y.Equals(Double.MaxValue)) && (!Nominal.z.Equals(Double.MaxValue)))
                return true;

            if ((state == PrimitiveState.Measured) && (!Measured.x.Equals(Double.MaxValue))
                && (!Measured.y.Equals(Double.MaxValue)) && (!Measured.z.Equals(Double.MaxValue)))
                return true;

            return false;
        }

        internal override void Init()
        {
            //does nothing here
        }

        protected override void AppendEventHandlers(SDimensionWrapper[] dim)
        {
            // Expects one wrapper per name in component order, since dim[i] is wired to the
            // handlers of component i.
            SYBETROTools.Assert(dim.Length == Name.Length, "Dim count is not equal dimension names count for object: \"{0}\"", Parent.Name);

            // Stops before any subscription when the lengths differ, even if the assertion does
            // not throw.
            if (dim.Length != Name.Length)
                return;

            // Nominal handlers are attached all or none: if any of the three Nom entries is null,
            // none is subscribed; the Meas block below follows the same rule.
            if ((dim[0].Nom != null) && (dim[1].Nom != null) && (dim[2].Nom != null))
            {
                dim[0].Nom.EventValueChanged += OnNomXChanged;
                dim[1].Nom.EventValueChanged += OnNomYChanged;
                dim[2].Nom.EventValueChanged += OnNomZChanged;
            }

            if ((dim[0].Meas != null) && (dim[1].Meas != null) && (dim[2].Meas != null))
            { 
                dim[0].Meas.EventValueChanged += OnMeasXChanged;
                dim[1].Meas.EventValueChanged += OnMeasYChanged;
                dim[2].Meas.EventValueChanged += OnMeasZChanged;
            }
            
            // Tolerance handlers are attached without a null check, so every wrapper must carry
            // LTol and UTol.
            dim[0].LTol.EventValueChanged += OnLowerTolXChanged;
            dim[0].UTol.EventValueChanged += OnUpperTolXChanged;

            dim[1].LTol.EventValueChanged += OnLowerTolYChanged;
            dim[1].UTol.EventValueChanged += OnUpperTolYChanged;

            dim[2].LTol.EventValueChanged += OnLowerTolZChanged;
            dim[2].UTol.EventValueChanged += OnUpperTolZChanged;
        }

        /// <summary>
        /// Returns an empty list unless both bounds exist and Lower.Equals(Upper) is false;
        /// otherwise it makes one call per name. For example, Lower (-1, 0, -2) and Upper (1, 0, 2)
        /// with names X, Y, Z pass X (-1, 1), Y (0, 0) and Z (-2, 2). The equal Y pair is still
        /// passed on, and AddNotNull adds each call's result.
        /// </summary>
        protected override IEnumerable<string> WriteTolerancesTo(Command externCmd, string objectName)
        {
            var list = new List<string>();

            if ((Tolerance.Lower != null) && (Tolerance.Upper != null))
            {
                if (!Tolerance.Lower.Equals(Tolerance.Upper))
                {
                    int i = 0;
                    foreach (var eName in Name)
                    {
                        // i follows the position in Name, so Name must not hold more entries than
                        // each bound has components.
                        list.AddNotNull(Dim.WriteTolerance(externCmd, new DimensionTolerance(Tolerance.Lower[i], Tolerance.Upper[i]), eName.ToPwName(), objectName));
                        ++i;
                    }
                }
            }

            return list;
        }

        #region Event handlers

        /// <summary>
        /// Each handler writes through the Nominal, Measured or Tolerance property rather than a
        /// stored vector, so after CopyFrom replaces a vector, later events update the new one.
        /// </summary>
        private void OnNomXChanged(ValueChangedEventArgs<double> e) 
        {
            Nominal.x = e.NewValue;
        }
        
        private void OnMeasXChanged(ValueChangedEventArgs<double> e) 
        {
            Measured.x = e.NewValue;
        }
        
        private void OnLowerTolXChanged(ValueChangedEventArgs<double> e) 
        {
            Tolerance.Lower.x = e.NewValue;
        }
        
        private void OnUpperTolXChanged(ValueChangedEventArgs<double> e) 
        {
            Tolerance.Upper.x = e.NewValue;       
        }
        private void OnNomYChanged(ValueChangedEventArgs<double> e) 
        {
            Nominal.y = e.NewValue;
        }
        
        private void OnMeasYChanged(ValueChangedEventArgs<double> e) 
        {
            Measured.y = e.NewValue;
        }
        
        private void OnLowerTolYChanged(ValueChangedEventArgs<double> e) 
        {
            Tolerance.Lower.y = e.NewValue;
        }
        
        private void OnUpperTolYChanged(ValueChangedEventArgs<double> e) 
        {
            Tolerance.Upper.y = e.NewValue;
        }
        private void OnNomZChanged(ValueChangedEventArgs<double> e) 
        {
            Nominal.z = e.NewValue;
        }
        
        private void OnMeasZChanged(ValueChangedEventArgs<double> e) 
        {
            Measured.z = e.NewValue;
        }
        
        private void OnLowerTolZChanged(ValueChangedEventArgs<double> e) 
        {
            Tolerance.Lower.z = e.NewValue;
        }
        
        private void OnUpperTolZChanged(ValueChangedEventArgs<double> e) 
        {
            Tolerance.Upper.z = e.NewValue;
        }
        #endregion

        #region Operators
        /// <summary>
        /// Each operator builds a new Dim3D from the left operand's names, parent and flags and
        /// sets only Nominal and Measured. The tolerance stays at the MaxValue default, and the
        /// constructor registers the result with that same parent.
        /// </summary>
        public static Dim3D operator *(Dim3D d, Double mult)
        {
            return new Dim3D(d.Name[0], d.Name[1], d.Name[2], d.Parent, d.Flags) { Nominal = d.Nominal * mult, Measured = d.Measured * mult };
        }

        public static Dim3D operator *(Dim3D d, Dim mult)
        {
            // Each state is scaled by the matching state of mult: nominal by mult.Nominal,
            // measured by mult.Measured.
            return new Dim3D(d.Name[0], d.Name[1], d.Name[2], d.Parent, d.Flags) { Nominal = d.Nominal * mult.Nominal, Measured = d.Measured * mult.Measured };
        }

        public static Dim3D operator -(Dim3D dl, Dim3D dr)
        {
            return new Dim3D(dl.Name[0], dl.Name[1], dl.Name[2], dl.Parent, dl.Flags) { Nominal = dl.Nominal - dr.Nominal, Measured = dl.Measured - dr.Measured };
        }

        public static Dim3D operator +(Dim3D dl, Dim3D dr)
        {
            return new Dim3D(dl.Name[0], dl.Name[1], dl.Name[2], dl.Parent, dl.Flags) { Nominal = dl.Nominal + dr.Nominal, Measured = dl.Measured + dr.Measured };
        }
        #endregion

        #region Explicit overrides
        /// <summary>
        /// Represents names of the dimensions in 3 coordinates
        /// </summary>
        public override EName[] Name { get; set; }

        /// <summary>
        /// Tolerance for each of the 3 coordinates
        /// </summary>
        public override DimensionToleranceBase<Vec3D> Tolerance { get; set; }

        #endregion

        #region Additions...

        /// <summary>
        /// Builds new Vec3D instances from otherDim's vectors instead of assigning its references;
        /// with copyTolerance false, the current Tolerance is kept.
        /// </summary>
        public void CopyFrom(Dim3D otherDim, bool copyTolerance = true)
        {
            Nominal = new Vec3D(otherDim.Nominal);
            Measured = new Vec3D(otherDim.Measured);
            if (copyTolerance)
            {
                Tolerance = new Dimension3dTolerance(new Vec3D(otherDim.Tolerance.Lower), new Vec3D(otherDim.Tolerance.Upper));
            }
        }

        #endregion

        #region Debugger

        /// <summary>
        /// Gives text such as "(X;Y;Z): N=(...), M=(...), LT=(...), UT=(...)" in invariant culture;
        /// the null-conditional keeps the display working when Tolerance is null.
        /// </summary>
        string DebuggerDisplay => string.Format(CultureInfo.InvariantCulture, "({0};{1};{2}): N=({3}), M=({4}), LT=({5}), UT=({6})",
            Name[0], Name[1], Name[2],
            Nominal, Measured, Tolerance?.Lower, Tolerance?.Upper);

        #endregion
    }
}
