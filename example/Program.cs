// The start: a console program that does the add-in's part (the add-in is not in this repository).
// It loads a project-state file into the host stand-in, hands in the caller's parts, initializes as
// the add-in does at start, runs the one job named on its command line, prints the job's result and
// then the macro lines the host stand-in received.
using System;
using System.Collections.Generic;
using System.Linq;
using MsclEngine;
using SYBETRO.PW;
using SYBETRO.PW.CustomProperties;
using SYBETRO.PW.Operations;
using SYBETRO.PW.PWObjects;
using SYBETRO.PW.PWObjects.Attributes.NomMeasCompare;
using SYBETRO.Tools;

namespace PwExample
{
    /// <summary>The add-in's version getter: the host version is one setting.</summary>
    public class VersionGetter : IVersionGetter
    {
        /// <summary>
        /// The one version the host reports; GetPolyWorksVersion returns it unchanged, so Start's
        /// parsed PW_HOST_VERSION (19.9 when unset) is what the library sees.
        /// </summary>
        private readonly Version _hostVersion;
        public VersionGetter(Version hostVersion) => _hostVersion = hostVersion;
        /// <summary>
        /// Reads the version of the assembly that defines CPolyWorksBase, so it follows the loaded
        /// library build, not this program's build.
        /// </summary>
        public Version GetSYBETROVersion() => typeof(CPolyWorksBase).Assembly.GetName().Version;
        public Version GetPolyWorksVersion() => _hostVersion;
    }

    /// <summary>The add-in's decision maker: keeps each object's default action.</summary>
    public class KeepDefaultActions : IPwObjAlreadyExistsAction
    {
        /// <summary>
        /// Hands the action set straight back to the creator callback unchanged, so every object
        /// keeps the action it arrived with and nothing is asked of a user.
        /// </summary>
        public void ShowActionsForObjects(CPWCreate.ImportObjectActions objActions, Action<CPWCreate.ImportObjectActions> objectsCreatorAction)
            => objectsCreatorAction(objActions);
    }

    public static class Program
    {
        /// <summary>
        /// Returns 2 when fewer than two arguments are given and 0 otherwise; parse errors inside a
        /// job are not caught and end the program with an exception.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: PwExample STATE_FILE JOB [ARGS...]   (host version: PW_HOST_VERSION, default 19.9)");
                return 2;
            }
            PolyWorksStandIn.LoadState(args[0]);
            // Version.Parse throws on a malformed PW_HOST_VERSION; PW_MEASURE_METHODS_DIR is
            // passed on as null when it is unset.
            Start(Environment.GetEnvironmentVariable("PW_HOST_VERSION") ?? "19.9", Environment.GetEnvironmentVariable("PW_MEASURE_METHODS_DIR"));
            Console.WriteLine(Run(args[0], args[1], args.Skip(2).ToArray()));
            // The log is printed after the result, one line per entry with a "> " prefix, whatever
            // it holds at this point.
            foreach (var line in PolyWorksStandIn.Log)
                Console.WriteLine("> " + line);
            return 0;
        }

        /// <summary>What the add-in does at start.</summary>
        public static void Start(string hostVersion, string measureMethodsDir)
        {
            // The version getter is installed first, and the same parsed host version also goes to
            // ObjectMeasureMethods.Init, so both places work from one value.
            CPolyWorksBase.VersionGetter = new VersionGetter(Version.Parse(hostVersion));
            ObjectMeasureMethods.Init(measureMethodsDir, Version.Parse(hostVersion));
            // The extensions job prints CPolyWorksBase.nomExtPW and measExtPW after this call has
            // run.
            new CPWMeasure().InitializePWExtensions();
        }

        /// <summary>
        /// a holds only the job's own arguments, read by position: a missing one throws
        /// IndexOutOfRangeException, and double.Parse and bool.Parse throw on text they cannot read
        /// (double.Parse uses the current culture).
        /// </summary>
        public static string Run(string stateFile, string job, string[] a)
        {
            switch (job)
            {
                case "align":
                    // For example "align 0.5 true" passes 0.5 and true.
                    new CPWAlign().Align(double.Parse(a[0]), bool.Parse(a[1]));
                    return "aligned";
                case "inspect":
                    new CpwInspect().Measure(Enum<EInspectionMode>(a[0]));
                    return "inspected";
                case "read":
                    // With one argument the name list is null; "read X n1 n2" passes the list
                    // ["n1", "n2"].
                    return Describe(new CPWMeasure().RecoverObjects(Enum<ERecoverObjects>(a[0]), a.Length > 1 ? a.Skip(1).ToList() : null).PwObjects);
                case "import":
                    // The objects to import come from reading the plan's state with the read job.
                    PolyWorksStandIn.Clear();
                    PolyWorksStandIn.LoadState(a[0]);
                    var plan = new CPWMeasure().RecoverObjects();
                    // A plan parser hands the objects over with their custom properties.
                    foreach (var o in plan.PwObjects.OfType<PwObjectBase>())
                        o.ReadCpValues(ObjectCp.Properties);
                    // The plan state is dropped and the project's own state loaded back; plan
                    // keeps the recovered objects in memory, so they are built into the project.
                    PolyWorksStandIn.Clear();
                    PolyWorksStandIn.LoadState(stateFile);
                    // Arguments are PLAN ACTION MODE TARGET [LAYERS]; with no fifth argument
                    // layers are off.
                    CPolyWorksBase.CreateLayers = a.Length > 4 && bool.Parse(a[4]);
                    // The mode is stored in the static field and is also passed to
                    // BuildObjectsWithinPw as an argument.
                    CPolyWorksBase.InspectionMode = Enum<EInspectionMode>(a[2]);
                    new CPWCreate(plan).BuildObjectsWithinPw(new KeepDefaultActions(), Enum<PwObjAction>(a[1]),
                        CPolyWorksBase.InspectionMode, Enum<ECreationTarget>(a[3]));
                    // Names come from the plan objects, not from a new read of the host.
                    return "imported " + string.Join(", ", plan.PwObjects.Select(o => o.Name));
                case "extensions":
                    return $"nominal: {CPolyWorksBase.nomExtPW}, measured: {CPolyWorksBase.measExtPW}";
                case "select-surface":
                    // Lists are comma-split: "a,b" gives two names, and an empty argument gives
                    // one empty name; the three numbers follow.
                    new CPolyWorksBase().SelectSurface(a[0].Split(','), a[1].Split(','), double.Parse(a[2]), double.Parse(a[3]), double.Parse(a[4]));
                    return "selected";
                case "select-surface-range":
                    // Same list layout as select-surface, with four numbers instead of three.
                    new CPolyWorksBase().SelectSurfaceRange(a[0].Split(','), a[1].Split(','), double.Parse(a[2]), double.Parse(a[3]), double.Parse(a[4]), double.Parse(a[5]));
                    return "selected";
                case "select-mask":
                    // Two plain strings sit between the lists and the two numbers.
                    new CPolyWorksBase().SelectMask(a[0].Split(','), a[1].Split(','), a[2], a[3], double.Parse(a[4]), double.Parse(a[5]));
                    return "selected";
                case "select-polygon-ref":
                    // Two lists, then two numbers; select-polygon-prim below uses the same layout.
                    new CPolyWorksBase().SelectPolygonBndFromRef(a[0].Split(','), a[1].Split(','), double.Parse(a[2]), double.Parse(a[3]));
                    return "selected";
                case "select-polygon-prim":
                    new CPolyWorksBase().SelectPolygonBndFromPrim(a[0].Split(','), a[1].Split(','), double.Parse(a[2]), double.Parse(a[3]));
                    return "selected";
                case "compare":
                {
                    var objects = Read();
                    // The first object carries its custom properties, as a plan object does.
                    ((PwObjectBase)objects.GetObject(a[0])).ReadCpValues(ObjectCp.Properties);
                    var result = CPolyWorksBase.ComparePwObject(objects.GetObject(a[0]), objects.GetObject(a[1]));
                    // Prints "equal", or the ToString of each difference joined by commas.
                    return result.AreEqual ? "equal" : "differences: " + string.Join(", ", result.Differences.Select(d => d.ToString()));
                }
                case "nom-meas":
                {
                    // The number in a[1] is passed to CompareNomToMeas of the named object in the
                    // current state.
                    var result = Read().GetObject(a[0]).CompareNomToMeas(double.Parse(a[1]));
                    return result.AreEqual ? "nominal equals measured" : "differences: " + string.Join(", ", result.Differences.Select(d => d.ToString()));
                }
                case "custom-property":
                {
                    // OBJECT PROPERTY VALUE: writes an object's custom property and reads it back.
                    _ = ObjectCustomProperties.Set; // the object properties register when their class is first touched
                    // First throws InvalidOperationException when no object property has exactly
                    // this name.
                    var property = ObjectCp.Properties.First(p => p.Name == a[1]);
                    // The value comes first and the object name second; the command is built and
                    // then executed.
                    property.SetValCommand(a[2], a[0]).Execute();
                    return property.GetValue(a[0]);
                }
                case "project-property":
                {
                    // NAME [VALUE]: writes a project custom property when a value is given, then reads it.
                    var property = ProjectCustomProperties.Properties.First(p => p.Name == a[0]);
                    // The value is written only when a second argument is given; in both cases the
                    // current value is returned.
                    if (a.Length > 1)
                        property.Value = a[1];
                    return property.Value;
                }
                case "tolerances":
                {
                    var objects = Read();
                    // The CsvTolerances is new and has nothing added, then it refreshes from the
                    // objects; each object's ToleranceName custom property is printed afterwards.
                    new CsvTolerances().RefreshTolerancesFromObjects(objects);
                    return string.Join(", ", objects.PwObjects.Select(o => o.Name + ": " + o.GetCPVal(ObjectCustomProperties.ToleranceName)));
                }
                case "set-tolerances":
                {
                    // FILE_NAME DEF...: the tolerance-file loader's part. NAME=TYPE:LOWER:UPPER is a
                    // tolerance, NAME=T1+T2+... a group; FILE_NAME "-" is none.
                    var tolerances = new CsvTolerances();
                    // A definition without '=' throws at def[1]; in "A=B=C" only A and B are used.
                    foreach (var def in a.Skip(1).Select(d => d.Split('=')))
                    {
                        var t = def[1].Split(':');
                        // "N=TYPE:-0.1:0.2" splits into three parts and becomes a tolerance, with
                        // TYPE parsed as a PWCSV.EquationOp and stored as its int; any other
                        // count, even two as in "N=X:1", takes the group branch, so "G=T1+T2"
                        // makes a group of T1 and T2.
                        if (t.Length == 3)
                            tolerances.AddTolerance(def[0], (int)Enum<PWCSV.EquationOp>(t[0]), double.Parse(t[1]), double.Parse(t[2]));
                        else
                            tolerances.AddToleranceGroup(def[0], def[1].Split('+'));
                    }
                    // Objects are read only after every definition has been added.
                    var objects = Read();
                    // "-" is passed on as a null file name.
                    tolerances.SetTolerances(a[0] == "-" ? null : a[0], objects);
                    // One line per object: its name, then for each dimension the first letter of
                    // its name with lower/upper tolerance, e.g. " D=-0.1/0.2".
                    return string.Join(Environment.NewLine, objects.PwObjects.Select(o => o.Name + ":"
                        + string.Concat(o.GetDimensions().Select(d => $" {d.Name[0]}={d.Tolerance.Lower}/{d.Tolerance.Upper}"))));
                }
                case "mirror":
                {
                    var mirrored = CD3DClass.CreateMirrorObject(Read().GetObject(a[0]));
                    // A copy is made because ProcessMirroredName rewrites its argument through
                    // ref.
                    var name = a[0];
                    CD3DClass.ProcessMirroredName(ref name, false, false);
                    // The normal is added only for objects that implement INormalDirObject; the
                    // OPR custom property always ends the line.
                    return "mirrored name " + name + ": " + Describe(new[] { mirrored })
                        + (mirrored is INormalDirObject n ? $" normal {n.Normal.Nominal}" : "") + ", OPR " + mirrored.GetCPVal(ObjectCustomProperties.OprString);
                }
                case "left-right":
                {
                    var objects = Read();
                    // The three flags come from a[0] to a[2] in order; the list is changed in
                    // place and then described.
                    objects.RemoveLeftOrRightObjects(bool.Parse(a[0]), bool.Parse(a[1]), bool.Parse(a[2]));
                    return Describe(objects.PwObjects);
                }
                case "post-parse":
                {
                    var objects = Read();
                    // PostParse works on the read objects in place under the given mode, and the
                    // result is described.
                    objects.PostParse(Enum<EInspectionMode>(a[0]));
                    return Describe(objects.PwObjects);
                }
                case "measure-methods":
                    // Lists the keys of VwMeasMethods.Value, then whether a[0] is a proper measure
                    // method.
                    return string.Join(", ", ObjectMeasureMethods.VwMeasMethods.Value.Keys) + "; " + a[0] + " is proper: " + ObjectMeasureMethods.IsProperVwMeasureMethod(a[0]);
                case "rename":
                    // The new name is read back from the host through a name query; renamed.Value
                    // is read only after Execute.
                    new RenameOrder(a[0], a[1]).Do();
                    Command.TreeviewObjectPropertiesNameGet(out var renamed).Execute();
                    return "renamed " + a[0] + " -> " + renamed.Value;
                case "main-window":
                    // MainWindow may still be null after resolving, and that case is reported as
                    // text.
                    CPolyWorksBase.ResolvePolyWorksMainWindow();
                    return CPolyWorksBase.MainWindow == null ? "no main window resolved" : "main window " + CPolyWorksBase.MainWindow.Handle;
                default:
                    // An unknown job gives a message, not an exception, so Main still returns 0.
                    return "unknown job: " + job;
            }
        }

        private static CD3DClass Read() => new CPWMeasure().RecoverObjects();

        /// <summary>
        /// Parsing ignores case; an unknown name throws ArgumentException. System.Enum is written
        /// out because this method is also called Enum.
        /// </summary>
        private static T Enum<T>(string name) => (T)System.Enum.Parse(typeof(T), name, true);

        /// <summary>
        /// Gives one line per object, "Name: type", then " at position" for position objects, then
        /// for each dimension its first letter with nominal/measured: a dimension named Diameter
        /// with 10 and 10.02 adds " D=10/10.02". An empty dimension name throws.
        /// </summary>
        public static string Describe(IEnumerable<IPwObject> objects)
            => string.Join(Environment.NewLine, objects.Select(o => $"{o.Name}: {o.GetPwType()}"
                + (o is IPositionObject p ? $" at {p.Position.Nominal}" : "") + string.Concat(
                o.GetDimensions().Select(d => $" {d.Name[0]}={d.Nominal}/{d.Measured}"))));
    }
}
