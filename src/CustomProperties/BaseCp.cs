/*
 * Custom property values are converted to and from the macro engine's stored form. Long values are
 * spread over numbered part properties. CpValue mirrors a string from an MString and parses
 * strings leniently into numbers and flags. BaseCp splits a value into pieces on write and joins
 * them on read. ObjectCp supplies the concrete commands and keeps a static registry of declared
 * properties plus a lazily loaded cache of existing names, renaming old names when that cache
 * first loads. Writes come back as Command objects for the caller to execute, while property
 * creation and part reads run at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using SYBETRO.PW.CustomProperties;
using SYBETRO.Tools;
using SYBETRO.Tools.LoggingSystem;
using MsclEngine;
using DLog = SYBETRO.Tools.LoggingSystem.DLog;

namespace SYBETRO.PW.CustomProperties
{
    /// <summary>
    /// Pairs a plain string with the MString it came from; Value is refreshed from MsclValue
    /// whenever the subscribed MString raises its change event.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class CpValue
    {
        /// <summary>
        /// Parses with invariant culture and NumberStyles.Any, so "1,234.5" gives 1234.5 and " -3 "
        /// gives -3; null, empty or unparsable input yields 0.0 instead of throwing.
        /// </summary>
        public static double AsDouble(string strValue)
        {
            if (double.TryParse(strValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double res))
            {
                return res;
            }
            return 0.0;
        }

        /// <summary>
        /// Same lenient rules for int: "1.0" parses to 1 because zero fractional digits are
        /// allowed, while "1.5", values beyond int range, null or text all give 0.
        /// </summary>
        public static int AsInt(string strValue)
        {
            if (int.TryParse(strValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out int res))
            {
                return res;
            }
            return 0;
        }

        /// <summary>
        /// Accepts "true" or "false" in any case first, then any integer text where non-zero means
        /// true ("2" gives true, "0" false); everything else, including null, gives false.
        /// </summary>
        public static bool AsBool(string strValue)
        {
            if(bool.TryParse(strValue, out bool res))
            {
                return res;
            }

            if(int.TryParse(strValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out int resInt))
            {
                return resInt != 0;
            }

            return false;
        }
        public string Value { get; set; } = "";

        /// <summary>
        /// Backing field for MsclValue; assigning it directly skips the event wiring done in the
        /// setter.
        /// </summary>
        private MsclEngine.MString _msclValue;

        public MsclEngine.MString MsclValue
        {
            get => _msclValue;
            // Each assignment moves the OnRefresh subscription from the earlier MString to the new
            // value.
            set
            {
                // Unhooking first stops the replaced MString from still updating this instance; a
                // null value simply leaves no subscription.
                if (_msclValue != null)
                {
                    _msclValue.EventValueChanged -= OnRefresh;
                }

                _msclValue = value;
                if (_msclValue != null)
                {
                    _msclValue.EventValueChanged += OnRefresh;
                }
            }
        }

        /// <summary>
        /// nameof(MsclValue.Name) yields just "Name", so with no MString attached the debugger
        /// shows e.g. "Value=12, Name=".
        /// </summary>
        private string DebuggerDisplay => nameof(Value) + "=" + Value + ", " + nameof(MsclValue.Name) + "=" + MsclValue?.Name;

        /// <summary>
        /// Runs on each change of the subscribed MString: converts its value back from macro form
        /// and mirrors the result into Value.
        /// </summary>
        private void OnRefresh(MsclEngine.ValueChangedEventArgs<string> e)
        {
            MsclValue.Value = MsclEngine.Mscl.GetOriginaMsclVal(MsclValue.Value);
            Value = MsclValue.Value;
        }

        /// <summary>
        /// Builds a new MString from the other instance's name and value instead of sharing that
        /// instance, then copies Value.
        /// </summary>
        public void CopyFrom(CpValue other)
        {
            _msclValue = new MsclEngine.MString(other._msclValue?.Name.MakeCopySafe(), other._msclValue?.Value.MakeCopySafe());
            Value = other.Value.MakeCopySafe();
        }
    }

    /// <summary>
    /// Base for a named custom property whose value may be longer than one stored property allows;
    /// subclasses decide how part properties are created and how writes are issued.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    public abstract class BaseCp
    {
        private static readonly DLog.Logger Log = DLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Reads the raw stored value of one property by name; ResolveProperRead uses it to fetch
        /// each part.
        /// </summary>
        public delegate string GetValueFunc(string propertyName);

        /// <summary>
        /// Receives each property write; ObjectCp appends the write to the given Command, so all
        /// parts end up in one command.
        /// </summary>
        public delegate void SetValueAction(Command cmd, string propertyName, string value);

        /// <summary>
        /// Called for each part name before it is written; implementations must make that part
        /// property exist.
        /// </summary>
        protected abstract void AddPropertyIfNotExists(string propertyName);

        public string Name { get; }

        /// <summary>
        /// Upper bound handed to the splitter for each piece of a converted value.
        /// </summary>
        private const int MAX_LENGTH = 300;

        private string DebuggerDisplay => "" + nameof(this.Name) + "=" + this.Name;

        /// <summary>
        /// Marker stored in the main property when a value is split, followed by "=" and the part
        /// count, e.g. "LONG_PROPERTY_VALUE_SPLITTED=3".
        /// </summary>
        private const string LONG_PROPERTY_VALUE = "LONG_PROPERTY_VALUE_SPLITTED";

        public static string GetOriginalCustomPropertyValue(string value)
        {
            return Mscl.GetOriginaMsclVal(value);
        }

        /// <summary>
        /// Converts to the stored macro form first and only then splits, so the 300 limit applies
        /// to the converted text, not to the caller's string.
        /// </summary>
        public static List<string> GetProperCustomPropertyValues(string value)
        {
            string newVal = Mscl.GetProperMsclVal(value);
            return Mscl.GetMaxLenMsclStrings(newVal, MAX_LENGTH);
        }

        protected BaseCp(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Example: if the converted value splits into three pieces, Name gets the marker with "=3"
        /// and Name_1..Name_3 get the pieces in order; a single piece goes straight to Name. An
        /// exception is logged and the command built so far is returned, which may hold only some
        /// of the writes.
        /// </summary>
        public Command GetProperWriteCmd(string value, SetValueAction setValueAction)
        {
            var cmd = new Command();
            try
            {

                List<string> newValues = GetProperCustomPropertyValues(value);
                if (newValues.Count > 1)
                {
                    //add first cp line with cnt
                    setValueAction(cmd, Name, LONG_PROPERTY_VALUE + "=" + newValues.Count);
                    // Parts are numbered from 1, hence the i - 1 index; ResolveProperRead reads
                    // them back with the same numbering.
                    for (var i = 1; i <= newValues.Count; i++)
                    {
                        string partName = Name + "_" + i;
                        // For ObjectCp this can create the part property immediately, even though
                        // the write itself is only queued in cmd.
                        AddPropertyIfNotExists(partName);
                        setValueAction(cmd, partName, newValues[i - 1]);
                    }
                }
                else
                {
                    // An empty list throws here and is caught below, so an empty command is
                    // returned.
                    setValueAction(cmd, Name, newValues[0]);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error while creating long splitted custom property '" + Name + "'. Error: " + ex.Message, ex, nameof(GetProperWriteCmd));
            }

            return cmd;
        }

        protected void ResolveProperRead(MsclEngine.MString contextValue, GetValueFunc getValueFunc)
        {
            // Values without the marker prefix are converted back from macro form. Marked values
            // are rebuilt by joining the parts in order 1..n, then converted back from macro form.
            if (!string.IsNullOrWhiteSpace(contextValue.Value) && contextValue.Value.StartsWith(LONG_PROPERTY_VALUE))
            {
                try
                {
                    // Skips the marker and its "=" sign; a non-numeric count throws, is logged,
                    // and leaves contextValue unchanged.
                    var count = Convert.ToInt32(contextValue.Value.Substring(LONG_PROPERTY_VALUE.Length + 1));
                    var sbValue = new StringBuilder();
                    for (var i = 1; i <= count; i++)
                    {
                        // Each part is fetched through getValueFunc, which for ObjectCp executes
                        // one separate read per part.
                        sbValue.Append(getValueFunc(Name + "_" + i));
                    }
                    contextValue.Value = GetOriginalCustomPropertyValue(sbValue.ToString());
                }
                catch (Exception ex)
                {
                    Log.Error("Error while resolving long splitted custom property '" + Name + "'. Error: " + ex.Message, ex, nameof(ResolveProperRead));
                }
            }
            else
            {
                contextValue.Value = GetOriginalCustomPropertyValue(contextValue.Value);
            }
        }
    }

    /// <summary>
    /// Custom property on objects; instances exist only through Create, which also records them in
    /// the static Properties list used for renaming old names.
    /// </summary>
    [Serializable]
    public class ObjectCp : BaseCp
    {
        private static readonly DLog.Logger Log = DLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Earlier names of this property; any of them found in the name cache are renamed to Name
        /// when the cache loads.
        /// </summary>
        private readonly IList<string> _oldNames;

        /// <summary>
        /// Old names from every created property, used to decide whether the rename pass needs to
        /// run at all.
        /// </summary>
        private static readonly List<string> AllOldNames = new List<string>();

        /// <summary>
        /// Lazy cache of property names known to exist; null means not loaded yet.
        /// </summary>
        private static HashSet<string> _existingPropertiesInPw;

        /// <summary>
        /// Makes the next ExistingPropertiesInPw access query the names again, which also repeats
        /// the old-name rename check.
        /// </summary>
        public static void ResetStoredCpData()
        {
            _existingPropertiesInPw = null;
        }

        public static HashSet<string> ExistingPropertiesInPw
        {
            get
            {
                // The field is set before the query and the rename pass, so RenameOldCps works on
                // this same set; if the query fails the set stays empty and is not reloaded until
                // ResetStoredCpData.
                if (_existingPropertiesInPw == null)
                {
                    _existingPropertiesInPw = new HashSet<string>();
                    MsclEngine.MStringList currentCpNames;
                    if (Command.EditObjectCustom_PropertiesNameAllGet(out currentCpNames)
                        .Execute(CommandBase.ExecutionOptions.MsclMacroExecution)
                        && currentCpNames.IsValueProper())
                    {
                        foreach (string curProp in currentCpNames.Value)
                        {
                            _existingPropertiesInPw.Add(curProp);
                        }
                    }

                    if (_existingPropertiesInPw.Overlaps(AllOldNames))
                    {
                        RenameOldCps();
                    }
                }

                return _existingPropertiesInPw;
            }
        }

        /// <summary>
        /// Walks every created property and renames each of its old names that exists; the first
        /// failure is logged and ends the remaining renames.
        /// </summary>
        private static void RenameOldCps()
        {
            try
            {
                foreach (ObjectCp cp in Properties)
                {
                    if (cp._oldNames != null)
                    {
                        foreach (string oldName in cp._oldNames)
                        {
                            // Example: if "A" is listed as an old name of property "B" and "A"
                            // exists, the rename executes at once and the cache swaps "A" for "B".
                            if (_existingPropertiesInPw.Contains(oldName))
                            {
                                Command.EditObjectCustom_PropertiesName(oldName, cp.Name)
                                    .Execute(CommandBase.ExecutionOptions.MsclMacroExecution);
                                _existingPropertiesInPw.Remove(oldName);
                                _existingPropertiesInPw.Add(cp.Name);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(RenameOldCps));
            }
        }


        /// <summary>
        /// Reading this can trigger the lazy name query and the rename pass.
        /// </summary>
        public bool ExistsInPw => ExistingPropertiesInPw.Contains(Name);

        public static IList<ObjectCp> Properties { get; } = new List<ObjectCp>();

        /// <summary>
        /// Duplicate names are not checked; every call adds a new entry to Properties.
        /// </summary>
        public static ObjectCp Create(string name, IList<string> oldNames = null)
        {
            var cp = new ObjectCp(name, oldNames);
            Properties.Add(cp);
            if (oldNames != null)
            {
                foreach (string oldName in oldNames)
                {
                    AllOldNames.Add(oldName);
                }
            }

            return cp;
        }

        private ObjectCp(string name, IList<string> oldNames) : base(name)
        {
            _oldNames = oldNames;
        }

        /// <summary>
        /// Checks the cache first so an existing part is not added again.
        /// </summary>
        protected override void AddPropertyIfNotExists(string propertyName)
        {
            if (!ExistingPropertiesInPw.Contains(propertyName))
            {
                AddProperty(propertyName);
            }
        }

        /// <summary>
        /// Executes the add at once instead of queuing it, then records the name so later checks
        /// don't need a new query.
        /// </summary>
        protected void AddProperty(string propertyName)
        {
            Command.EditObjectCustom_PropertiesAdd(new List<string> { propertyName })
                .Execute(CommandBase.ExecutionOptions.MsclMacroExecution);
            ExistingPropertiesInPw.Add(propertyName);
        }

        /// <summary>
        /// When the property is missing, a null or empty value returns an empty Command without
        /// creating it; otherwise the main property is created at once and the returned command,
        /// which the caller must execute, holds the writes for the value and any parts.
        /// </summary>
        public Command SetValCommand(string value, string objectName)
        {
            if (!ExistsInPw)
            {
                if (string.IsNullOrEmpty(value))
                {
                    return new Command();
                }

                AddProperty(Name);
            }

            // The lambda binds objectName so every part write targets the same object.
            return GetProperWriteCmd(value, (cmd, name, s) => SetVal(cmd, name, s, objectName));
        }

        protected void SetVal(Command command, string propertyName, string value, string objectName)
        {
            command.Append(Command.TreeviewObjectPropertiesCustom(propertyName, value, objectName));
        }

        /// <summary>
        /// Returns the read command unexecuted; value is filled only once the caller executes it.
        /// </summary>
        protected Command GetVal(string objectName, out MsclEngine.MString value)
        {
            return Command.TreeviewObjectPropertiesCustomGet(Name, out value, objectName);
        }

        /// <summary>
        /// Executes its own read at once and returns string.Empty on failure; used to fetch split
        /// parts.
        /// </summary>
        protected string GetVal(string propertyName, string objectName)
        {
            var command = new Command();
            command.Append(Command.TreeviewObjectPropertiesCustomGet(propertyName, out MsclEngine.MString value, objectName));
            if (command.Execute(CommandBase.ExecutionOptions.MsclMacroExecution))
            {
                return value.Value;
            }
            return string.Empty;
        }

        public Command GetValueCommand(string objectName, out MsclEngine.MString value)
        {
            var command = GetVal(objectName, out value);
            // An out parameter cannot be captured by a lambda, so a local copy of the MString
            // reference is used.
            var tempVal = value;

            // After the main read runs, the raw value is converted back, and for a split value
            // each part is fetched with an extra immediate read.
            command.OnCommandExecuted += () =>
            {
                ResolveProperRead(tempVal, (string propName) => GetVal(propName, objectName));
            };

            return command;
        }

        /// <summary>
        /// Returns string.Empty without reading when the property does not exist, and also when the
        /// read command fails.
        /// </summary>
        public string GetValue(string objectName)
        {
            if (!ExistsInPw)
            {
                return string.Empty;
            }

            var get = GetValueCommand(objectName, out MsclEngine.MString customPropertyString);
            if (get.Execute(CommandBase.ExecutionOptions.MsclMacroExecution))
            {
                return customPropertyString.Value;
            }
            return string.Empty;
        }

    }
}
