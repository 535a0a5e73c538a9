/*
 * Keeps a static table that maps measure method names from inspection plans to the macro files
 * that carry them out, chosen by version. Init must run first: it resets the lazy VwMeasMethods,
 * rebuilds the table and checks which macro files exist in the given directory. On the first read
 * after that, VwMeasMethods fetches the 'Object Measurement' script names through a command and
 * keeps only entries whose macro file name is among them. IsProperVwMeasureMethod then checks a
 * plan's method name against the keys of that filtered table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using SYBETRO.Tools;
using SYBETRO.Tools.LoggingSystem;
using MsclEngine;

namespace SYBETRO.PW
{
    public static class ObjectMeasureMethods
    {
        private static readonly DLog.Logger Log = DLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Pairs a macro file name with the method type it implements; several keys may share one
        /// file name, as the newest branch in Init shows.
        /// </summary>
        public class MeasureMethodMacro
        {
            public MeasureMethodMacro(string fileName, EMeasureMethod pwType)
            {
                FileName = fileName;
                // Checked once, when the macro is built, for a file named FileName plus
                // '.pwxmacro', so MeasureMethodsDir must be set before any macro is made; with no
                // directory the macro counts as not installed.
                IsInstalled = MeasureMethodsDir != null && File.Exists(Path.Combine(MeasureMethodsDir, FileName+".pwxmacro"));
                PwType = pwType;
            }

            public string FileName { get; }

            internal bool IsInstalled { get; }

            public EMeasureMethod PwType { get; }
        }

        /// <summary>
        /// Set only by Init for versions 19 and up, and read by each MeasureMethodMacro
        /// constructor.
        /// </summary>
        private static string MeasureMethodsDir;

        //being stored as class data
        private static Dictionary<string, MeasureMethodMacro> _vwMeasureMethods = new Dictionary<string, MeasureMethodMacro>();

        /// <summary> Measure method names for init purposes </summary>
        public static readonly ResettableLazy<Dictionary<string, MeasureMethodMacro>> VwMeasMethods = new ResettableLazy<Dictionary<string, MeasureMethodMacro>>(() =>
        {
            // An empty table, e.g. after Init with a version below 19, is handed back as it is,
            // without fetching script names.
            if(!_vwMeasureMethods.Any())
                return _vwMeasureMethods;
            //remove object measure methods which could not be executed
            MStringList objectMeasureMethods;
            // Runs the command that fetches every script name in the 'Object Measurement'
            // category, with no logger entry for it.
            Command.Macro_ScriptNameAllGet("Object Measurement", out objectMeasureMethods).Execute(CommandBase.ExecutionOptions.SkipLoggerEntry);

            // Builds a new dictionary with only the entries whose FileName matches a fetched
            // script name, ignoring case, so methods without a runnable macro drop out.
            return _vwMeasureMethods.Where(o => objectMeasureMethods.Value.Any(om => om.Equals(o.Value.FileName, StringComparison.InvariantCultureIgnoreCase))).ToDictionary(pair => pair.Key, pair => pair.Value);
        });

        /// <summary>
        /// Processes the resource vw measure methods and checks if they are already installed.
        /// Logs the measure methods which are not installed.
        /// </summary>
        public static void Init(string measureMethodsDir, Version pwVersion)
        {
            // VwMeasMethods is built again from what this call registers.
            VwMeasMethods.Reset();
            // Below major version 19 the table is emptied in place and the directory is left as it
            // was.
            if (pwVersion.Major < 19)
            {
                _vwMeasureMethods.Clear();
                return;
            }

            MeasureMethodsDir = measureMethodsDir;

            // A null directory is only logged; Init goes on, and every macro built below reports
            // itself as not installed.
            if(MeasureMethodsDir==null)
                Log.Error("Object measure methods directory is not properly set!", "Init");

            // A fresh dictionary replaces the old one, so Add cannot fail on keys left from an
            // earlier Init.
            _vwMeasureMethods = new Dictionary<string, MeasureMethodMacro>();
            
            // add relative method macros, e.g. 'extract relative' and 'probe relative', above 19.8 only
            if (pwVersion > new Version(19, 8)) {
                // With a version such as 19.10 this block and the next both run; 19.5 takes the V2
                // branch below and 19.2 the last one, and neither adds the relative keys.
                _vwMeasureMethods.Add("Extract relative", new MeasureMethodMacro("SYBETRO Measure CP relative [not updateable]", EMeasureMethod.EXTRACT));
                _vwMeasureMethods.Add("Probe relative", new MeasureMethodMacro("SYBETRO Measure CP relative [not updateable]", EMeasureMethod.PROBE));
            }

            // add metod macros for 19.8 and up only
            if (pwVersion > new Version(19, 8)) {
                _vwMeasureMethods.Add("BA", new MeasureMethodMacro("SYBETRO Measure CP relative [not updateable]", EMeasureMethod.CNC_PROBE));
                _vwMeasureMethods.Add("BH", new MeasureMethodMacro("SYBETRO Measure CP relative [not updateable]", EMeasureMethod.CNC_PROBE));
                _vwMeasureMethods.Add("BK", new MeasureMethodMacro("SYBETRO Measure CP relative [not updateable]", EMeasureMethod.CNC_PROBE));
                _vwMeasureMethods.Add("Generic", new MeasureMethodMacro("SYBETRO Measure CP relative [not updateable]", EMeasureMethod.CNC_PROBE));
            } 
            else if (pwVersion > new Version(19, 4))
            {
                _vwMeasureMethods.Add("BA", new MeasureMethodMacro("CNC Probe MELLETOR BA V2", EMeasureMethod.CNC_PROBE));
                _vwMeasureMethods.Add("BH", new MeasureMethodMacro("CNC Probe MELLETOR BH V2", EMeasureMethod.CNC_PROBE));
                _vwMeasureMethods.Add("BK", new MeasureMethodMacro("CNC Probe MELLETOR BK V2", EMeasureMethod.CNC_PROBE));
                _vwMeasureMethods.Add("Generic", new MeasureMethodMacro("CNC Probe CP relative V2", EMeasureMethod.CNC_PROBE));
            }
            else
            {
                _vwMeasureMethods.Add("BA", new MeasureMethodMacro("CNC Probe MELLETOR BA", EMeasureMethod.CNC_PROBE));
                _vwMeasureMethods.Add("BH", new MeasureMethodMacro("CNC Probe MELLETOR BH", EMeasureMethod.CNC_PROBE));
                _vwMeasureMethods.Add("BK", new MeasureMethodMacro("CNC Probe MELLETOR BK", EMeasureMethod.CNC_PROBE));
                _vwMeasureMethods.Add("Generic", new MeasureMethodMacro("CNC Probe CP relative", EMeasureMethod.CNC_PROBE));
            }
            // Distinct collapses keys that share a file name, so the shared relative macro, used
            // by six keys, is logged once.
            var notInstalledMeasMethods = _vwMeasureMethods.Where(m => !m.Value.IsInstalled).Select(m => m.Value.FileName).Distinct().ToList();
            if (notInstalledMeasMethods.Any())
                Log.Debug("Measure methods are not properly installed: " + String.Join(", ", notInstalledMeasMethods), "Init");
        }

        /// <summary>
        /// Accepts a name that is a key itself or becomes one with 'Extract ' in front, ignoring
        /// case in both, e.g. 'bh' matches 'BH' and 'relative' matches 'Extract relative'. Reading
        /// Value builds the filtered table if it was reset.
        /// </summary>
        public static bool IsProperVwMeasureMethod(string measureMethodName)
        {
            return VwMeasMethods.Value.Any(m => m.Key.Equals(measureMethodName, StringComparison.InvariantCultureIgnoreCase)) // direct measurement e.g. "BA"
                || VwMeasMethods.Value.Any(m => m.Key.Equals("Extract "+measureMethodName, StringComparison.InvariantCultureIgnoreCase)); // "extract" measurement e.g. "Extract BA"
                                                                                                                                        // (Probe is not supported yet...)
        }
    }
}
