/*
 * Runs a measurement pass. Measure switches project auto-update and window refresh off, runs one
 * or two inspection passes, then switches both back on. Each pass first deletes the objects
 * matching *_SRFM, then reads the feature, comparison point and cross-section names and queues its
 * steps into one Command that is executed once at the end. EXTRACT queues extraction, or each
 * object's own macro script when it has one, followed by a report item table. PMP queues one
 * custom PMP macro per feature, built from that feature's custom property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SYBETRO.PW.Properties;
using SYBETRO.Tools;
using SYBETRO.Tools.LoggingSystem.DLog;
using SYBETRO.Tools.Performance;
using MsclEngine;

namespace SYBETRO.PW
{
    public class CpwInspect : CPolyWorksBase, IMeasureAble
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #region *** Inspection ***

        /// <summary>
        /// Apart from the *_SRFM deletion and the name, point and script queries, nothing runs
        /// until the single Execute call. Any exception is logged and swallowed, so Measure still
        /// restores auto-update and refresh afterwards.
        /// </summary>
        private void InspectPwObjects(EInspectionMode inspectionMode, bool removePoints = false)
        {
            try
            {
                DeleteSrfmPoints();

                var command = new Command();
                command.Append(Command.TreeviewObjectSelectNone());
                command.Append(Command.TreeviewObjectSelectPush());

                var features = GetFeaturesNames(true);
                var compPoints = GetComparisonPointNames(true);
                var crosssections = GetCrossSectionsNames(true);
                // When removePoints is set, drops every feature whose name appears in the feature
                // point name list. If that query gives no proper value, the list is left as is.
                if (removePoints)
                {
                    MStringList points;
                    CommandBase pointsCommand = new Command();
                    pointsCommand.Append(Command.TreeviewFeaturePointNameAllGet(out points));
                    pointsCommand.Execute(CommandBase.ExecutionOptions.Quiet);

                    if (points.IsValueProper())
                    {
                        features.RemoveAll(points.Value.Contains);
                    }
                }

                if (inspectionMode == EInspectionMode.PMP)
                {
                    // Stays true until at least one feature has an operation type plus one or more
                    // values. Only then is the info message skipped.
                    bool noPmpDefinitions = true;
                    foreach (var name in features)
                    {
                        var oprValues = ReadOprFromCustomProperty(name);
                        // Gets null for a feature with no usable definition or with a type other
                        // than BA, BD, BH, BK or BM.
                        command.Append(TryToInspectPmpFeature(oprValues));
                        if (noPmpDefinitions && oprValues != null && oprValues.Length > 1)
                        {
                            noPmpDefinitions = false;
                        }
                    }

                    if (noPmpDefinitions)
                    {
                        SYBETROTools.ShowInfoMsg(Resources.InfoMsgNoPmpDefinitions);
                    }
                }

                command.Append(Command.TreeviewObjectSelectPop());

                // Only EXTRACT queues extraction. Each list gets its own sub-command, or null when
                // that list is empty.
                if(inspectionMode == EInspectionMode.EXTRACT)
                {
                    command.Append(InspectObjects(compPoints));
                    command.Append(InspectObjects(features));
                    command.Append(InspectObjects(crosssections));
                }

                command.Append(Command.TreeviewObjectSelectNone());

                command.Append(Command.MacroCommandEcho("On"));

                // The full date and time is used, so a pass that runs past midnight logs its real
                // duration.
                var time = DateTime.Now;
                command.Execute(CommandBase.ExecutionOptions.Quiet);
                Log.Info($"CPWInspect duration: {DateTime.Now - time}", nameof(InspectPwObjects));
            }
            catch (Exception ex)
            {
                Log.Error("Inspection Error - " + ex.Message, ex, nameof(InspectPwObjects));
            }
        }

        /// <summary>
        /// Executes immediately, in Silent mode, before the main command is built. This way the
        /// *_SRFM objects are already gone when the name lists are read.
        /// </summary>
        private void DeleteSrfmPoints()
        {
            CommandBase cmd = new Command();

            cmd.Append(Command.TreeviewObjectSelectNone());
            cmd.Append(Command.TreeviewObjectSelectFrom_Name_Pattern("*_SRFM"));
            cmd.Append(Command.EditObjectDelete());
            cmd.Execute(CommandBase.ExecutionOptions.Silent);
        }

        /// <summary>
        /// Returns null for an empty list. Each name's macro script is queried right away. Names
        /// with a non-empty script get a macro execution, and the rest are batched into one
        /// extract-measured call. That call is queued before all the macros. Then exactly the given
        /// names are selected, a report item table is made from them, and the selection pushed at
        /// the start is popped.
        /// </summary>
        private Command InspectObjects(List<string> namesList)
        {
            if (!namesList.Any())
            {
                return null;
            }

            var command = new Command();
            command.Append(Command.TreeviewObjectSelectPush());
            command.Append(Command.TreeviewObjectSelectNone());

            var namesWithoutMacro = new List<string>();
            var macroCommand = new Command();
            MString mScript;
            foreach (var name in namesList)
            {
                // If the script query fails or the script is empty, the name falls back to plain
                // extraction.
                var getScript = Command.TreeviewObjectPropertiesMacro_ScriptGet(out mScript, name).Execute(CommandBase.ExecutionOptions.Silent);
                if (getScript && !string.IsNullOrEmpty(mScript.Value))
                {
                    macroCommand.Append(Command.MeasureMacro_ScriptExecute(new[] { name }));
                }
                else
                {
                    namesWithoutMacro.Add(name);
                }
            }
            if (namesWithoutMacro.Any())
            {
                command.Append(Command.MeasureExtractMeasured(namesWithoutMacro));
            }

            command.Append(macroCommand);

            command.Append(Command.TreeviewObjectSelectNone());
            command.Append(Command.TreeviewObjectSelect(namesList));
            command.Append(Command.Report_ItemTableFrom_Selected_Objects(namesList));

            command.Append(Command.TreeviewObjectSelectPop());
            return command;
        }

        /// <summary>
        /// oprValues[0] is the operation type, matched ignoring case, and the remaining entries are
        /// its arguments; fewer than two entries means there is nothing to run. Example: {"bd",
        /// "A", "B"} builds values "A","B" and returns SYBETRO MCR PMP_BD("A","B"). Any other type
        /// returns null.
        /// </summary>
        private CommandBase TryToInspectPmpFeature(string[] oprValues)
        {
            if (oprValues == null || oprValues.Length <= 1)
            {
                return null;
            }

            string values = string.Empty;
            // Each value is wrapped in quotes, and a comma follows every value except the last.
            for (int i = 1; i < oprValues.Length; i++)
            {
                values += "\"" + oprValues[i] + "\"" + (i != oprValues.Length - 1 ? "," : string.Empty);
            }

            if (oprValues[0].Equals("BA", StringComparison.InvariantCultureIgnoreCase))
            {
                return Command.Custom($"SYBETRO MCR PMP_BA({values})");
            }

            if (oprValues[0].Equals("BD", StringComparison.InvariantCultureIgnoreCase))
            {
                return Command.Custom($"SYBETRO MCR PMP_BD({values})");
            }

            if (oprValues[0].Equals("BH", StringComparison.InvariantCultureIgnoreCase))
            {
                return Command.Custom($"SYBETRO MCR PMP_BH({values})");
            }

            if (oprValues[0].Equals("BK", StringComparison.InvariantCultureIgnoreCase))
            {
                return Command.Custom($"SYBETRO MCR PMP_BK({values})");
            }

            if (oprValues[0].Equals("BM", StringComparison.InvariantCultureIgnoreCase))
            {
                return Command.Custom($"SYBETRO MCR PMP_BM({values})");
            }

            return null;
        }

        #endregion

        #region IMeasureAble implementation

        /// <summary>
        /// Timed under "Measurement". Auto-update and refresh are turned off around the passes.
        /// Because InspectPwObjects catches its own exceptions, the steps that turn them back on
        /// still run when a pass fails.
        /// </summary>
        public void Measure(EInspectionMode inspectionMode)
        {
            PerformanceManager.Start("Measurement");
            Command autoUpdateCommand = Command.ProjectUpdateAuto_Update("Off");
            autoUpdateCommand.Execute(CommandBase.ExecutionOptions.Quiet);
            RefreshEnable(false);

            // PMP first extracts every object except the features that have points, then runs the
            // PMP macros. EXTRACT, or any other mode, runs a single extraction pass.
            if (inspectionMode == EInspectionMode.PMP)
            {
                InspectPwObjects(EInspectionMode.EXTRACT, true);
                InspectPwObjects(EInspectionMode.PMP);
            }
            else
            {
                InspectPwObjects(EInspectionMode.EXTRACT);
            }

            //update the PW main window
            RefreshEnable(true);
            autoUpdateCommand = Command.ProjectUpdateAuto_Update("On");
            autoUpdateCommand.Execute(CommandBase.ExecutionOptions.Quiet);
            PerformanceManager.Stop("Measurement");
        }

        #endregion
    }
}
