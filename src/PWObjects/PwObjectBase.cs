/*
 * Mirrors a PolyWorks object as an abstract base that keeps registries of 1D and 3D dimensions,
 * typed properties, sub-objects and a lazily filled custom-property cache, and turns them into
 * MsclEngine command chains. Reading runs BeforeRecoverFromPW, then ReadFromPw: PreReadFromPw does
 * one-time init, selection filtering and fetches the current measure-control names, one chain runs
 * every registered read command, and PostReadFromPw removes leftover controls. CreateInPw and
 * UpdateInPw prepare and validate the object, then append the subclass commands and
 * PostCreateInPw's dimension, custom-property and layer commands. The AfterAllObjects hooks
 * resolve sub-object names against the storage once every object exists.
 */
namespace SYBETRO.PW.PWObjects
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text.RegularExpressions;
    using static CPolyWorksBase;
    using CustomProperties;
    using Vec3D = Tools.Math.Vec3D;
    using global::SYBETRO.Tools;
    using global::SYBETRO.Tools.LoggingSystem.DLog;
    using global::SYBETRO.Tools.ObjectCompare;
    using global::SYBETRO.PW.PWObjects.Attributes;
    using static global::SYBETRO.PW.ObjectMeasureMethods;
    using global::SYBETRO.PW.Properties;
    using MString = MsclEngine.MString;
    using Version = System.Version;

    /// <summary>
    /// Represents a base implementation of a PolyWorks object.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    public abstract class PwObjectBase : IPwObject
    {
        #region Nested Types
        /// <summary>
        /// Represents an instance of an OPR.
        /// </summary>
        [Serializable]
        public class Opr
        {
            #region Properties

            /// <summary>
            /// Category text of the operation; SetMeasurementMethodFromOpr matches the object's own
            /// OprType, not this value, against macro keys.
            /// </summary>
            public string Type { get; set; }
            public string ObjName { get; set; }
            #endregion
        }

        /// <summary>
        /// The mode in which the sub-objects are refreshed.
        /// </summary>
        public enum EMode
        {
            /// <summary>
            /// Parse and Read resolve sub-object names silently; only Write makes RefreshSubObjects
            /// log a warning for a name the storage cannot resolve.
            /// </summary>
            Parse = 0,
            Read = 1,
            Write = 2,
        }
        #endregion

        #region Fields
        /// <summary>
        /// Holds the logger instance.
        /// </summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Indicates whether this object was successfully initialized for writing into PolyWorks.
        /// </summary>
        private bool m_IsInitialized;

        /// <summary>
        /// Represents the name of the PolyWorks object.
        /// </summary>
        private string _name;

        /// <summary>
        /// Holds the name of the object for command line writing.
        /// </summary>
        private string m_NameCmd;

        /// <summary>
        /// The dimension names which are currently active - have a nominal value or other working measurement methods.
        /// </summary>
        private List<string> _activeDimensions = new List<string>();

        /// <summary>
        /// Holds the storage box.
        /// </summary>
        [NonSerialized]
        private IStorage _storageBox;

        /// <summary>
        /// Holds a value indicating whether the <see cref="PreReadFromPw"/> method was already invoked or not.
        /// </summary>
        private bool _preReadFromPwExecuted;

        /// <summary>
        /// The names of the dimensions gathered while reading from pw.
        /// </summary>
        private List<string> _possibleDimensionNames = new List<string>();

        /// <summary>
        /// Holds the custom properties.
        /// </summary>
        /// <remarks>Custom properties are handled separately for performance reasons.</remarks>
        [NonSerialized]
        private IDictionary<ObjectCp, CpValue> _customProperties;
        #endregion

        #region Properties
        /// <summary>
        /// Gets a value indicating whether this object has nominal values.
        /// </summary>
        public abstract bool HasNominal { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether this object has measured values.
        /// </summary>
        public abstract bool HasMeasured { get; protected set; }
        #endregion

        /// <summary>
        /// Gets the PolyWorks type of this object.
        /// </summary>
        public abstract EObject.TYPE GetPwType();

        /// <summary>
        /// Creates the commands that create this object in PolyWorks.
        /// </summary>
        protected abstract MsclEngine.Command CreateInPwInternal();

        /// <summary>
        /// Creates the commands that update this object in PolyWorks.
        /// </summary>
        protected abstract MsclEngine.Command UpdateInPwInternal();

        /// <summary>
        /// Gets the nominal Y value as the positioning to zero.
        /// </summary>
        public abstract Positioning GetNominalYPositioning();

        /// <summary>
        /// Gets the command that sets the given measurement method.
        /// </summary>
        protected abstract MsclEngine.Command GetMeasurementMethodCmd(EMeasureMethod method);

        /// <summary>
        /// Builds and immediately executes one chain on this object: add a "Dimensional" control
        /// named after the dimension's first name, set its nominal, then its upper and lower zone
        /// limits. The control must exist before the nominal and tolerance commands address it by
        /// that name, so the order matters.
        /// </summary>
        private void SetInPwInternal(IDimension<double> dimension)
        {
            // A null dimension only produces a debug message; nothing is sent to PolyWorks.
            if (dimension == null)
            {
                SYBETROTools.ShowDbgMsg("[SetInPwInternal] Given dimension is null.");
                return;
            }
            var cmd = new MsclEngine.Command();
            cmd.Append(MsclEngine.Command.MeasureControlAdd("Dimensional",
                dimension.Name[0].ToPwName(), out MString newControl,
                new List<string> { Name }));
            cmd.Append(MsclEngine.Command.TreeviewObjectPropertiesDimensionNominal(new List<string>() { dimension.Name[0].ToPwName() },
                dimension.Nominal, new List<string>() { Name }));

            cmd.Append(MsclEngine.Command.MeasureControlTolerance_ZoneLimits(new List<string>() { dimension.Name[0].ToPwName() },
                dimension.Tolerance.Upper,
                null, null, dimension.Tolerance.Lower, new List<string>() { Name }));

            cmd.Execute();
        }

        /// <summary>
        /// Only the first name of each 1D dimension is compared, after ToPwName and ignoring case;
        /// List.Find returns null when nothing matches, which the setters use to fall back to the
        /// 3D search.
        /// </summary>
        private IDimension<double> Find1DDim(string name)
        {
            return this.m_Dimensions.Find(d => d.Name[0].ToPwName().Equals(name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Returns the 3D dimension whose names contain the given name, with idx set to that name's
        /// position, so the second name maps to component 1 (Y).
        /// </summary>
        private IDimension<Vec3D> Find3DDim(string name, out int idx)
        {
            idx = 0;
            foreach (IDimension3D edim in this.m_Dimensions3D)
            {
                // idx restarts for every dimension so it counts positions within the matching
                // dimension only; when nothing matches the method returns null and idx is left
                // with the last dimension's name count, which callers never read because they test
                // for null first.
                idx = 0;
                foreach (var dimName in edim.Name)
                {
                    if (dimName.ToPwName().Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return edim;
                    }

                    idx++;
                }
            }

            return null;
        }

        /// <summary>
        /// Writes one nominal value by PolyWorks name, searching 1D dimensions first, then single
        /// components of 3D dimensions, then components of 3D properties, so a name shared by
        /// several kinds only reaches the first kind found.
        /// </summary>
        public bool SetValue(string name, object value)
        {
            // Find 1D dimenm
            var dim = this.Find1DDim(name);

            if (dim != null)
            {
                // The dynamic cast defers conversion to run time: a boxed int widens to double,
                // while a value with no conversion makes the runtime binder throw.
                dim.Nominal = (dynamic)value;
                return true;
            }

            int idx;
            var edim = this.Find3DDim(name, out idx);

            // idx below 3 keeps the write inside X, Y and Z when a dimension carries more than
            // three names.
            if (edim != null && idx < 3)
            {
                if (edim.Nominal == null)
                {
                    // A missing nominal is seeded from double.MaxValue before one component is
                    // set, so the other components keep the same placeholder GetVec3DFromCommand
                    // uses for a failed read.
                    edim.Nominal = new Vec3D(double.MaxValue);
                }

                edim.Nominal[idx] = (dynamic)value;
                return true;
            }

            // Property names are compared as stored, without ToPwName, unlike the dimension
            // searches above; the first matching component is set and both loops stop.
            foreach (IProperty<Vec3D> prop in this.m_Vec3Properties)
            {
                bool bBreak = false;
                idx = 0;
                foreach (var pname in prop.Name)
                {
                    if (pname.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (prop.Nominal == null)
                        {
                            prop.Nominal = new Vec3D(double.MaxValue);
                        }

                        prop.Nominal[idx] = (dynamic)value;
                        bBreak = true;
                        break;
                    }

                    idx++;
                }

                if (bBreak)
                {
                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// Same search as SetValue but for the upper tolerance, and only over dimensions, not 3D
        /// properties.
        /// </summary>
        public bool SetUpperTolerance(string name, object value)
        {
            // Find 1D dimenm
            var dim = this.Find1DDim(name);

            if (dim != null)
            {
                // For a 1D dimension the Tolerance object is assumed to exist; only the 3D branch
                // creates one when missing.
                dim.Tolerance.Upper = (dynamic)value;
                return true;
            }

            int idx;
            var edim = this.Find3DDim(name, out idx);

            if (edim != null && idx < 3)
            {
                if (edim.Tolerance == null)
                {
                    // A fresh 3D tolerance gets placeholder upper and lower vectors so that
                    // writing one component leaves the other five seeded from double.MaxValue.
                    edim.Tolerance = new Dimension3dTolerance(new Vec3D(double.MaxValue), new Vec3D(double.MaxValue));
                }

                edim.Tolerance.Upper[idx] = (dynamic)value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirror of SetUpperTolerance for the lower bound, with the same search order and the same
        /// placeholder seeding for a missing 3D tolerance.
        /// </summary>
        public bool SetLowerTolerance(string name, object value)
        {
            // Find 1D dimenm
            var dim = this.Find1DDim(name);

            if (dim != null)
            {
                dim.Tolerance.Lower = (dynamic)value;
                return true;
            }

            int idx;
            var edim = this.Find3DDim(name, out idx);

            if (edim != null && idx < 3)
            {
                if (edim.Tolerance == null)
                {
                    edim.Tolerance = new Dimension3dTolerance(new Vec3D(double.MaxValue), new Vec3D(double.MaxValue));
                }

                edim.Tolerance.Lower[idx] = (dynamic)value;
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Registers a 1D dimension of this object instance.
        /// </summary>
        /// <param name="dimension">the dimension.</param>
        public void RegisterDimension(IDimension<double> dimension)
        {
            // Duplicates are skipped via Contains, so registering the same dimension twice does
            // not double its read and write commands.
            if (!this.m_Dimensions.Contains(dimension))
            {
                this.m_Dimensions.Add(dimension);
            }
        }

        /// <summary>
        /// Registers a 3D dimension of this object instance.
        /// </summary>
        /// <param name="dimension">the dimension.</param>
        public void RegisterDimension(IDimension3D dimension)
        {
            // Same duplicate guard as for 1D dimensions, using the 3D dimension's own equality.
            if (!this.m_Dimensions3D.Contains(dimension))
            {
                this.m_Dimensions3D.Add(dimension);
            }
        }

        /// <summary>
        /// Gets the available 3d dimensions of this object instance.
        /// </summary>
        public IEnumerable<IDimension3D> GetDimensions3D()
        {
            // The live list is returned, so callers such as Copy and WriteTolerances see every
            // later registration.
            return this.m_Dimensions3D;
        }

        /// <summary>
        /// Gets the available 3D properties of this object instance.
        /// </summary>
        public IEnumerable<IProperty<Vec3D>> GetProperties3D()
        {
            return this.m_Vec3Properties;
        }

        /// <summary>
        /// Gets the available integer properties of this object instance.
        /// </summary>
        public IEnumerable<IProperty<int>> GetIntProperties()
        {
            return this.m_IntProperties;
        }

        /// <summary>
        /// Gets the available double properties of this object instance.
        /// </summary>
        public IEnumerable<IProperty<double>> GetDoubleProperties()
        {
            return this.m_DblProperties;
        }

        /// <summary>
        /// Gets the available string properties of this object instance.
        /// </summary>
        public IEnumerable<IProperty<string>> GetStringProperties()
        {
            return this.m_StrProperties;
        }

        /// <summary>
        /// Registers a string property of this object instance.
        /// </summary>
        /// <param name="property">The property.</param>
        public void RegisterProperty(IProperty<string> property)
        {
            // Property registration has no duplicate check; a property registered twice is read
            // twice by ReadFromPwInternal and can match twice in Copy.
            this.m_StrProperties.Add(property);
        }

        /// <summary>
        /// Registers a double property of this object instance.
        /// </summary>
        /// <param name="property">The property.</param>
        public void RegisterProperty(IProperty<double> property)
        {
            this.m_DblProperties.Add(property);
        }

        /// <summary>
        /// Registers an integer property of this object instance.
        /// </summary>
        /// <param name="property">The property.</param>
        public void RegisterProperty(IProperty<int> property)
        {
            this.m_IntProperties.Add(property);
        }

        /// <summary>
        /// Registers a 3d point property of this object instance.
        /// </summary>
        /// <param name="property">the property.</param>
        public void RegisterProperty(IProperty<Vec3D> property)
        {
            this.m_Vec3Properties.Add(property);
        }

        /// <summary>
        /// Cache first; otherwise fetches from PolyWorks and caches the result, but only after
        /// PreReadFromPw has run and when the subclass supports custom properties.
        /// </summary>
        public string GetCPVal(ObjectCp cp)
        {
            if (this.CustomProperties.TryGetValue(cp, out CpValue val))
            {
                return val.Value;
            }

            // Before the first read, or for objects without custom properties, an empty string is
            // returned and nothing is cached, so a later call after PreReadFromPw still queries
            // PolyWorks.
            if (!this._preReadFromPwExecuted || !this.HasCustomProperties)
            {
                return string.Empty;
            }

            // One round trip per uncached property; ReadCpValues batches several into one chain
            // instead.
            var res = cp.GetValue(Name);
            CustomProperties.Add(cp, new CpValue { Value = res });
            return res;
        }

        /// <summary>
        /// Batches every uncached property that exists in PolyWorks into one chain; values land in
        /// the cache through per-command callbacks once the chain executes.
        /// </summary>
        public void ReadCpValues(IEnumerable<ObjectCp> cps)
        {
            if (!_preReadFromPwExecuted || !HasCustomProperties)
            {
                return;
            }
            var cmd = new MsclEngine.Command();
            foreach (var cp in cps)
            {
                // Cached entries and properties missing in PolyWorks are skipped, so repeated
                // calls only query what is still unknown.
                if (CustomProperties.ContainsKey(cp) || !cp.ExistsInPw)
                {
                    continue;
                }
                var cpCmd = cp.GetValueCommand(Name, out var str);
                cpCmd.OnCommandExecuted += () =>
                {
                    // A null result leaves the property uncached, so a later GetCPVal for it
                    // queries PolyWorks again.
                    if (str?.Value != null)
                    {
                        CustomProperties.Add(cp, new CpValue { Value = str.Value });
                    }
                };
                cmd.Append(cpCmd);
            }

            cmd.Execute();
        }

        /// <summary>
        /// Changes only the local cache; the value reaches PolyWorks when UpdateCustomProperties
        /// appends its set commands, as PostCreateInPw does.
        /// </summary>
        public void SetCPVal(ObjectCp cp, string value)
        {
            if (this.CustomProperties.TryGetValue(cp, out CpValue val))
            {
                // An existing CpValue is updated in place, so any holder of that same instance
                // sees the new value.
                val.Value = value;
            }
            else
            {
                CustomProperties.Add(cp, new CpValue { Value = value });
            }
        }

        /// <summary>
        /// Gets the available 1D dimensions of this object instance.
        /// </summary>
        public IEnumerable<IDimension<double>> GetDimensions()
        {
            return this.m_Dimensions;
        }

        /// <summary>
        /// Only the sub-object list needs construction here; every other collection is initialized
        /// by its field initializer.
        /// </summary>
        internal PwObjectBase() => SubObjects = new List<SubObject>();

        public override string ToString()
        {
            // Renders as "<type>: <name>", which DebuggerDisplay also shows.
            return $"{this.GetPwType()}: {Name}";
        }

        private string DebuggerDisplay => ToString();

        /// <summary>
        /// Gets or sets the name of the PolyWorks object.
        /// </summary>
        public string Name { get => _name; set => _name = value; }

        /// <summary>
        /// Gets the name of the object for command line writing.
        /// </summary>
        public string NameCmd
        {
            get
            {
                // Computed once and cached, so renaming the object later does not change NameCmd.
                if (this.m_NameCmd == null)
                {
                    // Removes every character that is not an ASCII letter, digit or space; the
                    // lookbehind alternative only matches the empty position after a quote and
                    // removes nothing itself. Example: "Plane-1 'A'" becomes "Plane1 A".
                    var reg = new Regex("(?:[^a-z0-9 ]|(?<=['\"]))", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
                    this.m_NameCmd = reg.Replace(Name, string.Empty);
                }

                return this.m_NameCmd;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this object is selected or not. Set before <see cref="ReadFromPw"/>
        /// </summary>
        public bool IsSelected { get; private set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether this object can be compared to others or not. If false -> this object will not be compared with others.
        /// </summary>
        [ObjectCompareIgnored]
        public bool CanBeCompared { get; set; } = true;

        /// <summary>
        /// Gets the dimension names which currently active - have a nominal value or other working measurement method.
        /// </summary>
        [ObjectCompareIgnored]
        public IList<string> ActiveDimensionsNames => this._activeDimensions;

        #region Protected Members

        #region Fields

        /// <summary>
        /// The collection of one-dimensional dimensions of this object instance.
        /// </summary>
        protected List<IDimension<double>> m_Dimensions = new List<IDimension<double>>();

        /// <summary>
        /// The collection of three-dimensional dimensions of this object instance.
        /// </summary>
        protected List<IDimension3D> m_Dimensions3D = new List<IDimension3D>();

        /// <summary>
        /// The collection of String properties of this object instance.
        /// </summary>
        protected List<IProperty<string>> m_StrProperties = new List<IProperty<string>>();

        /// <summary>
        /// The collection of Double properties of this object instance.
        /// </summary>
        protected List<IProperty<double>> m_DblProperties = new List<IProperty<double>>();

        /// <summary>
        /// The collection of Integer properties of this object instance.
        /// </summary>
        protected List<IProperty<int>> m_IntProperties = new List<IProperty<int>>();

        /// <summary>
        /// The collection of 3D Double properties of this object instance.
        /// </summary>
        protected List<IProperty<Vec3D>> m_Vec3Properties = new List<IProperty<Vec3D>>();
        #endregion
        #endregion

        #region Public Members

        #region Fields

        /// <summary>
        /// The list of OPR objects.
        /// </summary>
        public List<Opr> OprObjects = new List<Opr>();

        /// <summary>
        /// Used as the macro key when the CNC probe measure method is chosen in
        /// SetMeasurementMethodFromOpr.
        /// </summary>
        public string OprType;

        public string OprName;

        #endregion // Fields

        /// <summary>
        /// True when any 1D dimension, or any single axis of any 3D dimension, has a proper
        /// tolerance; one proper axis is enough.
        /// </summary>
        public bool HasToleranceDefined => this.m_Dimensions.Any(d => d.Tolerance.IsProper()) ||
                                           this.m_Dimensions3D.Any(d => d.X.Tolerance.IsProper() || d.Y.Tolerance.IsProper() || d.Z.Tolerance.IsProper());

        /// <summary>
        /// Gets the storage box.
        /// </summary>
        [ObjectCompareIgnored]
        public IStorage StorageBox { get => _storageBox; private set => _storageBox = value; }

        #region Methods

        /// <summary>
        /// Gets the result value as the positioning to zero.
        /// </summary>
        /// <param name="value">the actual value.</param>
        public Positioning GetPositioning(double value)
        {
            // Non-proper values map to Undefined before the sign checks, so they never count as
            // zero.
            if (!value.IsProper())
            {
                return Positioning.Undefined;
            }

            if (value > 0)
            {
                return Positioning.GtZero;
            }

            if (value < 0)
            {
                return Positioning.LtZero;
            }

            return Positioning.Zero;
        }

        /// <summary>
        /// Gets the result value from all subobjects as the positioning to zero.
        /// </summary>
        public Positioning GetNominalYPositioningFromSubObjects()
        {
            // Starts from Undefined and ORs each resolved sub-object's result in, so sub-objects
            // on both sides of zero yield GtZero combined with LtZero; unresolved sub-objects are
            // skipped.
            Positioning res = Positioning.Undefined;
            foreach (SubObject so in SubObjects)
            {
                if (so.Object != null)
                {
                    res |= so.Object.GetNominalYPositioning();
                }
            }
            return res;
        }

        /// <summary>
        /// Performs primary operations to retrieve values of this instance from PolyWorks.
        /// </summary>
        protected virtual bool PreReadFromPw(IStorage storage = null)
        {
            // Initializes on the first call only, then sets the flag that lets GetCPVal fetch
            // custom properties from PolyWorks.
            TryToInitObject(storage);
            this._preReadFromPwExecuted = true;

            // For imported-only export an object without a Filename custom property is deselected;
            // this GetCPVal call can already query PolyWorks because the flag is set just above.
            if (ObjectsExportType == EExportType.IMPORTED_ONLY && HasCustomProperties)
            {
                if (string.IsNullOrWhiteSpace(GetCPVal(ObjectCustomProperties.Filename)))
                {
                    IsSelected = false;
                }
            }

            // The old names are cleared first so a failed or skipped read leaves no stale list
            // behind.
            this._activeDimensions.Clear();
            if (HasMeasureControls)
            {
                var readCmd = new MsclEngine.Command();
                readCmd.Append(MsclEngine.Command.MeasureControlNameAllGet(out var controllers, Name));
                readCmd.Execute();

                if (controllers.IsValueProper())
                {
                    // The field is replaced by the read list rather than filled, so a list
                    // obtained earlier from ActiveDimensionsNames is not updated.
                    this._activeDimensions = controllers.Value;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates a run script that invokes all the needed executables and macros to get the values from the PolyWorks by pulling the value from user interface.
        /// </summary>
        /// <param name="externalCommand">the command container.</param>
        protected virtual void ReadFromPwInternal(MsclEngine.Command externalCommand)
        {
            // Dimensions
            foreach (IDimension<double> dim in this.m_Dimensions)
            {
                // Every registered dimension's read command joins the one chain ReadFromPw
                // executes; its PolyWorks names are also recorded for CheckUnsupporteDimensions.
                externalCommand.Append(dim.GetReadCmd());
                // This list is only appended to here, so repeated reads add duplicate names;
                // Except in CheckUnsupporteDimensions ignores them.
                this._possibleDimensionNames.AddRange(dim.Name.Select(n => n.ToPwName()));
            }

            foreach (IDimension3D dim in this.m_Dimensions3D)
            {
                externalCommand.Append(dim.GetReadCmd());
                this._possibleDimensionNames.AddRange(dim.Name.Select(n => n.ToPwName()));
            }

            // Directions
            if (this is IComparisonDirObject dirObj)
            {
                // The three direction components are read into holders whose change events feed
                // the object's handlers, so the values arrive only when the shared chain executes.
                MsclEngine.MDbl iDir = new MsclEngine.MDbl();
                MsclEngine.MDbl jDir = new MsclEngine.MDbl();
                MsclEngine.MDbl kDir = new MsclEngine.MDbl();

                iDir.EventValueChanged += dirObj.OnIDirNomValueChange;
                jDir.EventValueChanged += dirObj.OnJDirNomValueChange;
                kDir.EventValueChanged += dirObj.OnKDirNomValueChange;

                externalCommand.Append(dirObj.GetDirectionCmd(iDir, jDir, kDir));
            }

            // Custom Properties
            foreach (IProperty<string> p in this.m_StrProperties)
            {
                externalCommand.Append(p.GetReadCmd());
            }

            foreach (IProperty<double> p in this.m_DblProperties)
            {
                externalCommand.Append(p.GetReadCmd());
            }

            foreach (IProperty<int> p in this.m_IntProperties)
            {
                externalCommand.Append(p.GetReadCmd());
            }

            foreach (IProperty<Vec3D> p in this.m_Vec3Properties)
            {
                externalCommand.Append(p.GetReadCmd());
            }
        }


        /// <summary>
        /// Called after values were read in case measure control related checks are needed.
        /// </summary>
        protected virtual void PostReadFromPw()
        {
            // The active names are copied to an array first, and that snapshot decides which
            // controls survive and which are reported as unsupported.
            var usedControls = new string[this.ActiveDimensionsNames.Count];
            this.ActiveDimensionsNames.CopyTo(usedControls, 0);
            // Controls in PolyWorks that were not among the active names read in PreReadFromPw are
            // removed from this object.
            this.RemoveUnusedMeasureControls(this.Name, usedControls);
            this.CheckUnsupporteDimensions(this.Name, usedControls);
        }
        #endregion
        #endregion

        #region IPwObject Members

        #region Methods

        public bool UsedInAlign { get; set; }

        /// <summary>
        /// Indicates whether this object should be written into PW or not.
        /// </summary>
        public bool WasCreatedOrModified { get; private set; }

        /// <summary>
        /// Invoked after all dimesnions were created. Writes tolerances and custom properties.
        /// </summary>
        protected virtual MsclEngine.Command PostCreateInPw()
        {
            // Marks the object so it counts as written, even if the returned chain is never
            // executed.
            WasCreatedOrModified = true;
            var endChain = new MsclEngine.Command();

            // The active list is cleared before the write commands are built; the array snapshot
            // below is taken afterwards and captured, so later changes to the list do not affect
            // the callback.
            this.ActiveDimensionsNames.Clear();
            foreach (var dim in this.m_Dimensions)
            {
                endChain.Append(dim.GetWriteCmd());
            }
            foreach (var dim in this.m_Dimensions3D)
            {
                endChain.Append(dim.GetWriteCmd());
            }
            var usedControls = new string[this.ActiveDimensionsNames.Count];
            this.ActiveDimensionsNames.CopyTo(usedControls, 0);
            // Runs after the chain executes, removing every control on this object that is not in
            // the snapshot.
            endChain.OnCommandExecuted += () =>
            {
                this.RemoveUnusedMeasureControls(Name, usedControls);
            };

            // The version custom property is set before UpdateCustomProperties so it is written in
            // the same chain.
            SetCPVal(ObjectCustomProperties.LastUpdateSYBETROVersion, VersionGetter.GetSYBETROVersion().ToString());
            UpdateCustomProperties(endChain);
            // A non-empty Set custom property moves the object to that layer as the last step of
            // the chain.
            string cpSet = GetCPVal(ObjectCustomProperties.Set);
            if (!string.IsNullOrWhiteSpace(cpSet))
            {
                endChain.Append(MsclEngine.Command.TreeviewObjectPropertiesLayer(cpSet, new List<string> { Name }));
            }
            return endChain;
        }

        /// <summary>
        /// Appends one set command per cached custom property; properties that were never read or
        /// set locally are not written.
        /// </summary>
        public void UpdateCustomProperties(MsclEngine.Command cmd)
        {
            if (HasCustomProperties)
            {
                foreach (var cp in CustomProperties)
                {
                    cmd.Append(cp.Key.SetValCommand(cp.Value.Value, Name));
                }
            }
        }

        /// <summary>
        /// Writes tolerances taken from another object onto objName, renaming dimensions through
        /// the converter; after the chain executes, controls on objName whose names were not
        /// collected are removed.
        /// </summary>
        protected MsclEngine.Command WriteTolerances(string objName, Func<EName, EName> dimensionNameConverter,
            IPwObject objToGetTheDimensions)
        {
            var res = new MsclEngine.Command();
            var usedDimensions = new List<string>();
            foreach (var dim in objToGetTheDimensions.GetDimensions())
            {
                // Null, unnamed or NONE-named 1D dimensions are skipped, as are those the
                // converter maps to NONE.
                if(dim == null || dim.Name.Length < 1 || dim.Name[0] == EName.NONE)
                    continue;
                var pwObjName = dimensionNameConverter(dim.Name[0]);
                if(pwObjName == EName.NONE)
                    continue;
                // Only names that Dim.WriteTolerance returns non-null end up in the keep list for
                // the cleanup.
                usedDimensions.AddNotNull(Dim.WriteTolerance(res, (dim.Tolerance as DimensionTolerance),
                    pwObjName.ToPwName(), objName));
            }
            foreach (var dim in objToGetTheDimensions.GetDimensions3D())
            {
                // 3D dimensions get no NONE check; all three names are converted and each axis
                // tolerance is written separately.
                var x = dimensionNameConverter(dim.Name[0]);
                var y = dimensionNameConverter(dim.Name[1]);
                var z = dimensionNameConverter(dim.Name[2]);
                usedDimensions.AddNotNull(Dim.WriteTolerance(res, (dim.X.Tolerance as DimensionTolerance),
                    x.ToPwName(), objName));
                usedDimensions.AddNotNull(Dim.WriteTolerance(res, (dim.Y.Tolerance as DimensionTolerance),
                    y.ToPwName(), objName));
                usedDimensions.AddNotNull(Dim.WriteTolerance(res, (dim.Z.Tolerance as DimensionTolerance),
                    z.ToPwName(), objName));
            }

            // The cleanup reads usedDimensions when it runs, after the loops above have filled it.
            res.OnCommandExecuted +=
                () => { RemoveUnusedMeasureControls(objName, usedDimensions); };
            return res;
        }

        /// <summary>
        /// Copies matching dimensions between two objects, optionally renamed by the converter, and
        /// copies typed properties only when both objects have the same PolyWorks type.
        /// </summary>
        public static void Copy(IPwObject from, IPwObject to,
            Func<EName, EName> dimensionNameConverter = null, bool copyTolerances = true, bool copyCustomProperties = true)
        {
            foreach (var dim in from.GetDimensions())
            {
                if(dim == null || dim.Name.Length < 1 || dim.Name[0] == EName.NONE)
                    continue;
                // Without a converter names are matched as they are; a converter result of NONE
                // drops the dimension.
                var dimName = dimensionNameConverter != null ? dimensionNameConverter(dim.Name[0]) : dim.Name[0];
                if(dimName == EName.NONE)
                    continue;
                // The target match is cast to Dim and the source is cast too, so both sides must
                // be Dim instances; a missing match is skipped by the null-conditional call.
                var match = to.GetDimensions().FirstOrDefault(d => d.Name[0] == dimName);
                ((Dim)match)?.CopyFrom((Dim) dim, copyTolerances);
            }
            foreach (var dim in from.GetDimensions3D())
            {
                var dimName0 = dimensionNameConverter != null ? dimensionNameConverter(dim.Name[0]) : dim.Name[0];
                var dimName1 = dimensionNameConverter != null ? dimensionNameConverter(dim.Name[1]) : dim.Name[1];
                var dimName2 = dimensionNameConverter != null ? dimensionNameConverter(dim.Name[2]) : dim.Name[2];

                // A 3D dimension matches only when all three converted names match the target's
                // names in the same order.
                var match = to.GetDimensions3D().FirstOrDefault(d => d.Name[0] == dimName0 && d.Name[1] == dimName1 && d.Name[2] == dimName2);
                ((Dim3D)match)?.CopyFrom((Dim3D)dim, copyTolerances);
            }

            if (from.GetPwType() == to.GetPwType())
            {
                // Properties match by GetName; properties missing on the target are ignored.
                foreach (var prop in from.GetStringProperties())
                {
                    var match = to.GetStringProperties().FirstOrDefault(p => p.GetName() == prop.GetName());
                    match?.CopyFrom(prop);
                }

                foreach (var prop in from.GetDoubleProperties())
                {
                    var match = to.GetDoubleProperties().FirstOrDefault(p => p.GetName() == prop.GetName());
                    match?.CopyFrom(prop);
                }

                foreach (var prop in from.GetIntProperties())
                {
                    var match = to.GetIntProperties().FirstOrDefault(p => p.GetName() == prop.GetName());
                    match?.CopyFrom(prop);
                }

                foreach (var prop in from.GetProperties3D())
                {
                    var match = to.GetProperties3D().FirstOrDefault(p => p.GetName() == prop.GetName());
                    match?.CopyFrom(prop);
                }
            }

            if (copyCustomProperties)
            {
                // Each value is copied into a new CpValue, so the two objects never share one, and
                // the indexer overwrites existing keys instead of throwing on duplicates.
                foreach (var cp in from.CustomProperties)
                {
                    var newCp = new CpValue();
                    newCp.CopyFrom(cp.Value);
                    to.CustomProperties[cp.Key] = newCp;
                }
            }
        }

        /// <summary>
        /// Reads every control name on myName from PolyWorks and removes, in a single command, each
        /// one not in usedDimensions, comparing names case-insensitively.
        /// </summary>
        private void RemoveUnusedMeasureControls(string myName, IList<string> usedDimensions)
        {
            // Objects without measure controls skip both the read and the removal.
            if (!HasMeasureControls)
            {
                return;
            }
            var readCmd = new MsclEngine.Command();
            readCmd.Append(MsclEngine.Command.MeasureControlNameAllGet(out var controllers, myName));
            readCmd.Execute(context: "");

            var controllersToRemove = new List<string>();
            if (controllers.IsValueProper())
            {
                foreach (var control in controllers.Value)
                {
                    if (usedDimensions.All(s => !s.Equals(control, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        controllersToRemove.Add(control);
                    }
                }
            }

            var cmd = new MsclEngine.Command();
            if (controllersToRemove.Any())
            {
                // Distinct removes repeats before the removal command is built.
                cmd.Append(MsclEngine.Command.MeasureControlRemove(controllersToRemove.Distinct().ToList(), new List<string> { myName}));
                cmd.Execute(context: "");
            }
        }

        /// <summary>
        /// Warns about active controls whose names were never produced by this object's own read
        /// commands; the comparison is the default, case-sensitive one.
        /// </summary>
        private void CheckUnsupporteDimensions(string myName, IEnumerable<string> usedDimensions)
        {
            var unsuported = usedDimensions.Except(this._possibleDimensionNames).ToArray();
            if (unsuported.Any())
            {
                Log.Warn(
                    $"One ore more controls in object \"{myName}\" are not supported within SYBETRO++ plugin. Unsupported controls: {string.Join(", ", unsuported)}",
                    nameof(CheckUnsupporteDimensions));
            }
        }

        /// <summary>
        /// Gets a value indicating whether an object instance was created or not.
        /// </summary>
        protected bool CanBeCreated(PrimitiveState state)
        {
            // Checks only REQUIRED dimensions, all of which must be proper in the given state; an
            // object with no required dimensions can always be created.
            return this.m_Dimensions
                       .Where(d => d.Flags.HasFlag(DimFlag.REQUIRED))
                       .All(d => d.IsProper(state)) &&
                   this.m_Dimensions3D
                       .Where(d => d.Flags.HasFlag(DimFlag.REQUIRED))
                       .All(d => d.IsProper(state));
        }

        /// <summary>
        /// Creates the required commands that creates a PolyWorks object instance.
        /// </summary>
        public MsclEngine.Command CreateInPw(IStorage storage)
        {
            var cmdchain = new MsclEngine.Command();
            try
            {
                // Initialization, validation and sub-object resolution must run before the
                // subclass builds its creation commands.
                this.PrepareToWriteObject(storage);
                cmdchain.Append(CreateInPwInternal());
                cmdchain.Append(PostCreateInPw());
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(CreateInPw));
            }
            return cmdchain;
        }

        /// <summary>
        /// Creates the required commands that updates a PolyWorks object instance.
        /// </summary>
        public MsclEngine.Command UpdateInPw(IStorage storage, bool updateNominal)
        {
            var cmdchain = new MsclEngine.Command();
            try
            {
                PrepareToWriteObject(storage);
                // Without a nominal update the subclass's CancelUpdate commands are used, and
                // PostCreateInPw still appends dimension and custom-property writes.
                cmdchain.Append(updateNominal ? UpdateInPwInternal() : CancelUpdate());
                cmdchain.Append(PostCreateInPw());
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(UpdateInPw));
            }

            return cmdchain;
        }

        /// <summary>
        /// Base behavior returns null, meaning no cancel commands.
        /// </summary>
        public virtual MsclEngine.Command CancelUpdate()
        {
            return null;
        }

        public virtual MsclEngine.Command OnObjectMarkedForDelete()
        {
            return null;
        }

        /// <summary>
        /// Builds commands that invert the object's orientation in space when its inner flag
        /// requires it; objects that are not IIsoFeature get an empty chain.
        /// </summary>
        protected MsclEngine.Command AdjustInSpaceOrientation(bool update = false)
        {
            var cmdchain = new MsclEngine.Command();
            if (!(this is IIsoFeature iff))
                return cmdchain;
            bool newIsInner;
            // On SYBETRO version 17.0.x the stored inner flag is inverted before use. When
            // VersionGetter is null the null-conditional makes the comparison false, so the flag
            // is used as it is.
            if (CPolyWorksBase.VersionGetter?.GetSYBETROVersion().Major == 17 && CPolyWorksBase.VersionGetter.GetSYBETROVersion().Minor < 1)
            {
                newIsInner = !iff.IsInner;
            }
            else
            {
                newIsInner = iff.IsInner;
            }

            // On update the current setting is read back from PolyWorks and an inversion is issued
            // only if it differs from IsInner, replacing the version-based value. Example:
            // PolyWorks reports "External" and IsInner is true, so false differs from true and the
            // object is inverted.
            if (update)
            {
                iff.GetIsoCommand(true, out var currIso).Execute();
                newIsInner = StrToInner((string)currIso) != iff.IsInner;
            }
            if (newIsInner)
            {
                // Axis inversion is turned off and in-space inversion on before the invert
                // command, so only the in-space orientation flips.
                cmdchain.Append(MsclEngine.Command.EditObjectInvert_Orientation2Axis("Off"));
                cmdchain.Append(MsclEngine.Command.EditObjectInvert_Orientation2In_Space("On"));
                cmdchain.Append(MsclEngine.Command.EditObjectInvert_Orientation2(Name));
            }

            return cmdchain;
        }

        /// <summary>
        /// Only "Internal", in any case, counts as inner; every other string counts as external.
        /// </summary>
        protected static bool StrToInner(string str)
        {
            return str.Equals("Internal", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Inverse of StrToInner for the two strings it recognizes.
        /// </summary>
        protected static string InnerToStr(bool inner)
        {
            return inner ? "Internal" : "External";
        }

        protected MsclEngine.Command FeaturePrimitivePointFrom_Comparison_Points(string name)
        {
            // Creates a comparison point with the given name and marks it as not to be exported,
            // in one chain.
            return MsclEngine.Command.FeaturePrimitivePointFrom_Comparison_Points5(null, null, null, name, null)
                .Append(NoExport(name));
        }

        protected MsclEngine.Command NoExport(string name = null)
        {
            // Falls back to this object's own name when none is given.
            if (string.IsNullOrEmpty(name))
                name = this.Name;
            return ObjectCustomProperties.NoExport.SetValCommand("True", name);
        }

        #endregion // Methods

        #endregion // IPwObject Members
        /// <summary>
        /// Executes the getter's command immediately and returns its three values, or
        /// double.MaxValue in all three components if execution fails or any one value is missing;
        /// partial results are never returned.
        /// </summary>
        protected Vec3D GetVec3DFromCommand(Vec3DProperty.GetCommandDelegate getCmd)
        {
            var cmd = new MsclEngine.Command();
            cmd.Append(getCmd(true, out var xProp, out var yProp, out var zProp));
            double x, y, z;
            if (cmd.Execute() &&
                xProp.Value.HasValue && yProp.Value.HasValue && zProp.Value.HasValue)
            {
                x = xProp.Value.Value;
                y = yProp.Value.Value;
                z = zProp.Value.Value;
            }
            else
            {
                x = y = z = double.MaxValue;
            }

            return new Vec3D(x, y, z);
        }

        /// <summary>
        /// Subclass hook run once by TryToInitObject, before the dimensions are initialized.
        /// </summary>
        protected virtual void Init()
        {

        }


        #region IPwObject Members

        /// <summary>
        /// Gets a value indicating whether this <see cref="PwObjectBase" /> has custom properties or not.
        /// </summary>
        protected virtual bool HasCustomProperties => true;

        /// <summary>
        /// Gets a value indicating whether this <see cref="PwObjectBase" /> has measure controls or not.
        /// </summary>
        protected virtual bool HasMeasureControls => true;

        /// <summary>
        /// Gets the name of this object.
        /// </summary>
        public string GetObjectName()
        {
            return this.Name;
        }

        /// <summary>
        /// Gets the command that selects this object.
        /// </summary>
        public MsclEngine.Command TreeviewObjectSelectThisCommand()
        {
            // The selection is cleared first so only objects matching this name end up selected.
            var cmd = new MsclEngine.Command();
            cmd.Append(MsclEngine.Command.TreeviewObjectSelectNone());
            cmd.Append(MsclEngine.Command.TreeviewObjectSelectFrom_Name_Pattern(Name));

            return cmd;
        }

        /// <summary>
        /// Required for certain constructor point creation.
        /// </summary>
        public virtual MsclEngine.Command GetMiddlePointCommand()
        {
            // Subclasses that serve as sub-objects for CreateReferencedFeaturePoint must override
            // this, or that method throws here.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Name of the derived middle point, for example "CIR1" gives "CIR1_PT".
        /// </summary>
        protected string MidPointName => this.Name + "_PT";

        /// <summary>
        /// Derives a middle point from a sub-object: gets or creates the point named by the
        /// sub-object's MidPointName, copies its dimensions with tolerances but no custom
        /// properties, and inserts the point into the sub-object.
        /// </summary>
        protected void CreateReferencedFeaturePoint(SubObject subObject, IStorage storage,
            IList<IPwObject> addedSubObjects)
        {
            var midPt = (PwPoint)storage.GetOrCreatePointNoAdd(((PwObjectBase)subObject.Object).MidPointName);
            // Names are converted through PwPoint.ConvertDimensionName so the sub-object's
            // dimensions land on the point's dimensions.
            PwObjectBase.Copy(subObject.Object, midPt, PwPoint.ConvertDimensionName, true, false);
            midPt.CreationCommand = ((PwObjectBase)subObject.Object).GetMiddlePointCommand();
            // The REFERENCED flag is cleared on the point's position dimension while all other
            // flags are kept.
            midPt.Position.Flags &= ~DimFlag.REFERENCED;
            midPt.CanBeCompared = false;
            addedSubObjects.Add(midPt);

            // The layer Set property is copied on its own because Copy was told to skip custom
            // properties.
            midPt.SetCPVal(ObjectCustomProperties.Set, subObject.Object.GetCPVal(ObjectCustomProperties.Set));
            subObject.Insert(midPt);
        }

        protected MsclEngine.Command SetMeasureMethodCmd()
        {
            // NONE falls back to EXTRACT; any other configured method is used as it is.
            return GetMeasurementMethodCmd(CPWCreate.MeasureMethod == EMeasureMethod.NONE
                ? EMeasureMethod.EXTRACT
                : CPWCreate.MeasureMethod);
        }

        /// <summary>
        /// Gets the sub-objects of this object instance.
        /// </summary>
        [ObjectCompareIgnored]
        public IList<SubObject> SubObjects
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the custom properties.
        /// </summary>
        /// <remarks>Custom properties are handled separately for performance reasons.</remarks>
        public IDictionary<ObjectCp, CpValue> CustomProperties
        {
            // The backing field is not serialized, so after deserialization it is null and this
            // getter recreates an empty cache on first access.
            get { return this._customProperties ?? (this._customProperties = new Dictionary<ObjectCp, CpValue>()); }
        }

        // Prepare a PolyWorks object instance for being written to PolyWorks.
        protected virtual void PrepareToWriteObject(IStorage storage)
        {
            // Validate's result is not checked; a failing required dimension is only logged and
            // writing continues.
            this.TryToInitObject(storage);
            this.Validate();
            // Write mode makes unresolved sub-object names produce warnings.
            this.RefreshSubObjects(storage, EMode.Write);
        }

        private bool Validate()
        {
            foreach (var dim in this.m_Dimensions)
            {
                // A required dimension passes if it is proper either as nominal or as measured;
                // the first failure is logged and ends validation.
                if (!dim.Flags.HasFlag(DimFlag.REQUIRED) || dim.IsProper(PrimitiveState.Nominal) || dim.IsProper(PrimitiveState.Measured))
                {
                    continue;
                }

                Log.Error($"Dim \"({string.Join(";", dim.Name[0])})\" is not valid for object \"{Name}\"", nameof(Validate));
                return false;
            }

            foreach (var dim in this.m_Dimensions3D)
            {
                if (!dim.Flags.HasFlag(DimFlag.REQUIRED) || dim.IsProper(PrimitiveState.Nominal) || dim.IsProper(PrimitiveState.Measured))
                {
                    continue;
                }

                Log.Error($"Dim \"({dim.Name[0]}; {dim.Name[1]}; {dim.Name[2]})\" is not valid for object \"{Name}\"", nameof(Validate));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Initializes the object and its dimensions once; the dimensions are cast to Dim and
        /// Dim3D, so other implementations fail here.
        /// </summary>
        public void TryToInitObject(IStorage storage)
        {
            try
            {
                if (!this.m_IsInitialized)
                {
                    // StorageBox is assigned only on this first call; later calls with a different
                    // storage leave it unchanged.
                    StorageBox = storage;
                    Init();

                    foreach (var dim in this.m_Dimensions)
                    {
                        ((Dim) dim).Init();
                    }

                    foreach (var dim in this.m_Dimensions3D)
                    {
                        ((Dim3D)dim).Init();
                    }
                }

                // Not reached when Init throws NotImplementedException, so initialization is
                // attempted again on the next call; other exceptions propagate to the caller.
                this.m_IsInitialized = true;
            }
            catch (NotImplementedException e)
            {
                SYBETROTools.ShowDbgMsg($"Not implemented exception while initializing PwObject: {Name}\n{e}");
            }
        }

        /// <summary>
        /// Reads the values of this instance from PolyWorks.
        /// </summary>
        public bool ReadFromPw(IStorage storage = null)
        {
            // The base PreReadFromPw always returns true; an override can return false to skip
            // reading entirely.
            if (!this.PreReadFromPw(storage))
            {
                return false;
            }

            try
            {
                var readCmd = new MsclEngine.Command();
                ReadFromPwInternal(readCmd);

                // A failed execution is only logged at info level; PostReadFromPw still runs on
                // whatever values arrived.
                if (!readCmd.Execute())
                {
                    Log.Info($"Error while recovering values from PW: {Name}","ReadFromPw");
                }

                PostReadFromPw();
            }
            catch (NotImplementedException e)
            {
                // Only NotImplementedException is caught and turned into false; other exceptions
                // propagate.
                SYBETROTools.ShowDbgMsg($"Not implemented exception while reading PwObject from PW: {Name}\n{e}");
                return false;
            }

            return true;
        }

        public virtual void AfterAllObjectsParsed(IStorage storage, IList<IPwObject> addedSubObjects)
        {
            // Parse mode resolves sub-object names without warning about missing ones, since
            // addedSubObjects is not used here.
            this.RefreshSubObjects(storage, PwObjectBase.EMode.Parse);
        }

        public virtual void AfterAllObjectsCreated(IStorage storage)
        {
            try
            {
                // Measure methods from the OPR string are applied only in coordinate-measuring
                // inspection mode; exceptions anywhere below are logged, not rethrown.
                if (InspectionMode != EInspectionMode.COORDIANTE_MEASURING) return;
                var opr = GetCPVal(ObjectCustomProperties.OprString);
                if (!string.IsNullOrEmpty(opr))
                {
                    SetMeasurementMethodFromOpr(storage, opr);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(AfterAllObjectsCreated));
            }
        }

        private void SetMeasurementMethodFromOpr(IStorage storage, string opr)
        {
            // Drops the text before the first semicolon and splits the rest into object names.
            // Example: "TYPE;A;B" becomes ";A;B", then ["A", "B"], with the empty first entry
            // removed. An OPR string without a semicolon makes Remove throw, which the caller
            // logs.
            var splitted = opr.Remove(0, opr.IndexOf(";", StringComparison.InvariantCultureIgnoreCase))
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            CreateObjectGroup(splitted, storage,"GR_" + Name);
            KeyValuePair<string, MeasureMethodMacro> res = default;
            // CNC probe looks the macro up by OprType; extract and probe take the first macro of
            // that kind; any other method leaves res at default.
            if (CPWCreate.MeasureMethod == EMeasureMethod.CNC_PROBE)
            {
                res = VwMeasMethods.Value.FirstOrDefault(m =>
                    m.Key.Equals(OprType, StringComparison.InvariantCultureIgnoreCase));
            }
            else if (CPWCreate.MeasureMethod == EMeasureMethod.EXTRACT)
            {
                res = VwMeasMethods.Value.FirstOrDefault(m =>
                    m.Value.PwType == EMeasureMethod.EXTRACT);
            }
            else if (CPWCreate.MeasureMethod == EMeasureMethod.PROBE)
            {
                res = VwMeasMethods.Value.FirstOrDefault(m =>
                    m.Value.PwType == EMeasureMethod.PROBE);
            }

            // Comparing with default detects that no macro was found.
            if (!res.Equals(default(KeyValuePair<string, MeasureMethodMacro>)))
            {
                // The macro script is assigned to all listed objects at once, then each resolved
                // object gets its own measurement-method command.
                MsclEngine.Command.TreeviewObjectPropertiesMacro_Script(res.Value.FileName, splitted)
                    .Execute();
                foreach (var objectName in splitted)
                {
                    PwObjectBase ob = (PwObjectBase)storage.GetObject(objectName);

                    ob?.GetMeasurementMethodCmd(CPWCreate.MeasureMethod)?.Execute();

                    // Only on PolyWorks versions newer than the checked one, a relative object
                    // other than "NONE" is passed as script parameter 2 for that object.
                    if (VersionGetter.GetPolyWorksVersion().IsNewer(new Version(19, 4)))
                    {
                        string relObj = ob?.GetCPVal(ObjectCustomProperties.RelativeObject);
                        if (!string.IsNullOrEmpty(relObj) && relObj != "NONE")
                        {
                            MsclEngine.Command.TreeviewObjectPropertiesMacro_ScriptParameterValue(2, new string[] { relObj }, new string[] { ob.Name })
                            .Execute();
                        }
                    }
                }
            }
            else if (CPWCreate.MeasureMethod == EMeasureMethod.CNC_PROBE || CPWCreate.MeasureMethod == EMeasureMethod.EXTRACT || CPWCreate.MeasureMethod == EMeasureMethod.PROBE)
            {
                Log.Error($"Could not find \"{CPWCreate.MeasureMethod}\" measure method for: \"{this.OprType}\" - its possibly not installed","SetMeasurementMethodFromOpr");
            }
        }

        /// <summary>
        /// Hook with no base behavior; subclasses may group the OPR objects under the given name.
        /// </summary>
        protected virtual void CreateObjectGroup(IEnumerable<string> objectNames, IStorage storage, string groupName = null)
        {
        }

        public virtual void AfterAllObjectsLoaded(IStorage storage)
        {
            // Read mode resolves sub-object names silently, like Parse.
            this.RefreshSubObjects(storage, PwObjectBase.EMode.Read);
        }

        /// <summary>
        /// Walks the sub-object tree and collects the leaves: a sub-object with its own sub-objects
        /// contributes their leaves, otherwise itself; an object without sub-objects returns an
        /// empty list.
        /// </summary>
        public IList<IPwObject> GetEldestSubObjectsRecursive()
        {
            List<IPwObject> list = new List<IPwObject>();
            if (this.SubObjects.Count > 0)
            {
                foreach (SubObject subObject in this.SubObjects)
                {
                    // Each sub-object's Object must already be resolved, since the call is made on
                    // it directly.
                    IList<IPwObject> subsubobjects = subObject.Object.GetEldestSubObjectsRecursive();
                    list.AddNotNull(subsubobjects != null && subsubobjects.Count > 0 ? subsubobjects : new List<IPwObject>() { subObject.Object });
                }
            }
            return list;
        }

        public virtual void ReadSubObjects()
        {

        }

        /// <summary>
        /// Resets selection before each read; in selected-only export the object is deselected when
        /// PolyWorks reports it as "Off", and PreReadFromPw may deselect it again for imported-only
        /// export.
        /// </summary>
        public void BeforeRecoverFromPW()
        {
            ReadSubObjects();
            IsSelected = true;
            if (ObjectsExportType == EExportType.SELECTED_ONLY)
            {
                var cmd = new MsclEngine.Command();
                cmd.Append(MsclEngine.Command.TreeviewObjectSelectGet(Name, out MString value));
                cmd.Execute();
                if (value.Value.Equals("Off", StringComparison.InvariantCultureIgnoreCase))
                {
                    IsSelected = false;
                }

            }
        }

        protected void RefreshSubObjects([global::SYBETRO.Tools.Properties.NotNull]IStorage storage, EMode mode)
        {
            // The assert reports a null storage and the check returns anyway, so nothing is
            // resolved without a storage.
            SYBETROTools.Assert(storage != null, "Storage could not be null!");
            if (storage == null)
            {
                return;
            }

            foreach (SubObject subObject in this.SubObjects)
            {
                // Sub-objects are looked up by name; a miss keeps any previously resolved Object
                // instead of clearing it.
                IPwObject obj = storage.GetObject(subObject.Name);
                if (obj != null)
                {
                    subObject.Object = obj;
                }
                else if (mode == EMode.Write)
                {
                    Log.Warn(Resources.MsgReferenceNotFound.TryFormat(Name, subObject.Name),
                        nameof(RefreshSubObjects));
                }
            }
        }

        /// <summary>
        /// The sub-object is recorded with this object as its owner.
        /// </summary>
        public void RegisterSubObject(IPwObject subObject)
        {
            this.SubObjects.Add(new SubObject(subObject, this));
        }

        public void RegisterSubObject(string subObjectName)
        {
            // A name-only registration stays unresolved until RefreshSubObjects finds that name in
            // the storage.
            this.SubObjects.Add(new SubObject(subObjectName, this));
        }

        public EObjectFlags Flags { get; set; }

        #endregion
    }
}
