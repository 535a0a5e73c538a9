/*
 * Turns the objects held in a data container into objects in the host measurement application,
 * choosing for each one whether to create, update, copy, skip or delete it. BuildObjectsWithinPw
 * prepares the container (measure method, OPR ordering, excluded planes, point-linking options).
 * For Ask or Copy it then compares against objects already in the project, and it builds an
 * ImportObjectActions list that either runs directly or goes through a decision maker's callback.
 * Each action becomes a dispatcher that yields a Command, and ExecuteObjActions runs those in
 * repeated passes ordered by type and by sub-object references. PreCreateObjects and
 * PostCreateObjects bracket every run, changing host options and restoring two of them through
 * flags. ExistingPwObjects is filled by ProcessExistingObjects and read by BuildObjectsWithinPw
 * and GetObjectChanges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using SYBETRO.PW.CustomProperties;
using SYBETRO.PW.Operations;
using SYBETRO.PW.PWObjects;
using SYBETRO.Tools;
using SYBETRO.Tools.Controls;
using SYBETRO.Tools.LoggingSystem;
using SYBETRO.Tools.ObjectCompare;
using MsclEngine;
using Resources = SYBETRO.PW.Properties.Resources;

namespace SYBETRO.PW
{
    public class CPWCreate : CPolyWorksBase
    {
        private static readonly DLog.Logger Log = DLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static, so it is shared by every instance; SelectMeasureMethod overwrites it at the
        /// start of each build.
        /// </summary>
        public static EMeasureMethod MeasureMethod;

        /// <summary>
        /// The constructor replaces this with the container it is given. The build steps reorder,
        /// add and remove entries of its PwObjects list in place, and CreateObject passes it as the
        /// storage to every dispatcher.
        /// </summary>
        private readonly CD3DClass _d3ddata = new CD3DClass();

        /// <summary>
        /// Set when PreCreateObjects had to turn dependency creation on, so PostCreateObjects turns
        /// it back off.
        /// </summary>
        private bool _SwitchFeatureOptionsCreateDependenciesOff;

        /// <summary>
        /// Set when PreCreateObjects had to turn the status display off, so PostCreateObjects turns
        /// it back on.
        /// </summary>
        private bool _SwitchDisplayUpdateStatusWhenUpdateDeactivatedOn;

        /// <summary>
        /// Name-keyed objects already present in the project. It stays null unless the default
        /// action was Ask or Copy, which are the only cases that call ProcessExistingObjects.
        /// </summary>
        private Dictionary<string, IPwObject> ExistingPwObjects;

        #region Define State of PolyWorks

        public CPWCreate(CD3DClass SYBETRO)
        {
            _d3ddata = SYBETRO;
        }

        private void PreCreateObjects()
        {
            // Appended commands run together at cmd.Execute, and the two Get commands fill their
            // out values only then, so the value checks below must come after that call.
            var cmd = new Command();
            cmd.Append(Command.MacroEnd_On_Error("Off")); // switch macro end on error off
            RefreshEnable(false);
            cmd.Append(Command.ProjectUpdateAuto_Update("Off")); // switch auto update off

            ObjectCp.ResetStoredCpData();

            cmd.Append(Command.FeatureOptionsCreate_DependenciesGet(out MString dependencies));
            cmd.Append(Command.TreeviewOptionsDisplayUpdate_Status_When_Update_DeactivatedGet(out MString statusWhenUpdateDeactivated));

            cmd.Execute();

            // Only a setting that differs is changed and flagged. For example, a project with
            // dependencies already "On" is left as is, and its flag stays false.
            if (dependencies.Value != "On")
            {
                Command.FeatureOptionsCreate_Dependencies("On").Execute();
                _SwitchFeatureOptionsCreateDependenciesOff = true;
            }

            if (statusWhenUpdateDeactivated.Value != "Off")
            {
                Command.TreeviewOptionsDisplayUpdate_Status_When_Update_Deactivated("Off").Execute();
                _SwitchDisplayUpdateStatusWhenUpdateDeactivatedOn = true;
            }
        }

        #endregion

        #region Create Objects

        /// <summary>
        /// Binds one object to the action chosen for it. GetDispatchCommand receives the storage
        /// (the data container) and returns the command that performs the action, which may be
        /// null.
        /// </summary>
        public interface IPwObjectDispatcher
        {
            IPwObject Obj { get; }
            Command GetDispatchCommand(IStorage storage);
            PwObjAction Action { get; }
        }

        public abstract class PwObjectDispatcherBase : IPwObjectDispatcher
        {
            public IPwObject Obj { get; protected set; }
            public abstract Command GetDispatchCommand(IStorage storage);
            public abstract PwObjAction Action { get; }

            protected PwObjectDispatcherBase(IPwObject obj)
            {
                Obj = obj;
            }
        }

        public class CreateObjectDispatcher : PwObjectDispatcherBase
        {
            public override PwObjAction Action { get; } = PwObjAction.Create;

            public CreateObjectDispatcher(IPwObject obj) : base(obj)
            {
            }

            public override Command GetDispatchCommand(IStorage storage)
            {
                // Creation under the object's current name.
                return Obj.CreateInPw(storage);
            }
        }

        public class UpdateObjectDispatcher : PwObjectDispatcherBase
        {
            public override PwObjAction Action { get; } = PwObjAction.Update;

            public UpdateObjectDispatcher(IPwObject obj) : base(obj)
            {
            }

            public override Command GetDispatchCommand(IStorage storage)
            {
                // The true argument is the only difference from UpdateObjectWoNominalDispatcher,
                // which passes false.
                return Obj.UpdateInPw(storage, true);
            }
        }

        public class UpdateObjectWoNominalDispatcher : PwObjectDispatcherBase
        {
            public override PwObjAction Action { get; } = PwObjAction.UpdateWithoutNominal;

            public UpdateObjectWoNominalDispatcher(IPwObject obj) : base(obj)
            {
            }

            public override Command GetDispatchCommand(IStorage storage)
            {
                return Obj.UpdateInPw(storage, false);
            }
        }

        public class UpdateCustomPropertiesDispatcher : PwObjectDispatcherBase
        {
            public override PwObjAction Action { get; } = PwObjAction.UpdateOnlyCustomProperties;

            public UpdateCustomPropertiesDispatcher(IPwObject obj) : base(obj)
            {
            }

            public override Command GetDispatchCommand(IStorage storage)
            {
                // Starts from an empty command and lets the object append only its custom-property
                // commands.
                var command = new Command();
                Obj.UpdateCustomProperties(command);
                return command;
            }
        }

        public class SkipObjectDispatcher : PwObjectDispatcherBase
        {
            public override PwObjAction Action { get; } = PwObjAction.Skip;

            public SkipObjectDispatcher(IPwObject obj) : base(obj)
            {
            }

            public override Command GetDispatchCommand(IStorage storage)
            {
                // Nothing is built for the object; its CancelUpdate command is what gets run.
                return Obj.CancelUpdate();
            }
        }

        public class CopyObjectDispatcher : PwObjectDispatcherBase
        {
            public override PwObjAction Action { get; } = PwObjAction.Copy;

            public CopyObjectDispatcher(IPwObject obj) : base(obj)
            {
            }

            public override Command GetDispatchCommand(IStorage storage)
            {
                // Renames the object to a name unused in the project before creating it, so the
                // copy sits beside the existing object. The rename happens at dispatch time, after
                // CreateObjects has already removed the dictionary entry keyed by the old name.
                Obj.Name = MsclTools.GetUniqueObjectName(Obj.Name);
                return Obj.CreateInPw(storage);
            }
        }

        public class DeleteObjectDispatcher : PwObjectDispatcherBase
        {
            public override PwObjAction Action { get; } = PwObjAction.Delete;

            public DeleteObjectDispatcher(IPwObject obj) : base(obj)
            {
            }

            public override Command GetDispatchCommand(IStorage storage)
            {
                var cmd = new Command();
                // The object's own delete-time commands come first so they run while the object
                // still exists, followed by the delete itself.
                cmd.Append(Obj.OnObjectMarkedForDelete());
                cmd.Append(Command.EditObjectDelete(Obj.Name));
                return cmd;
            }
        }

        /// <summary>
        /// Proposed actions handed to a decision maker. Each helper sets the initial Action and the
        /// AvailableActions value that goes with the object's situation.
        /// </summary>
        public class ImportObjectActions : List<ImportObjectAction>
        {
            public void AddModified(IPwObject pwObj, IList<ObjectCompareDifference> differences)
            {
                // Modified objects start at Ask and keep their differences, so a decision must be
                // made; an undecided Ask later dispatches as Skip.
                Add(new ObjectWithDiffs(pwObj, PwObjAction.Ask, differences)
                {
                    AvailableActions = PwObjAction.ActionsForModified
                });
            }

            /// <summary>
            /// Leaves AvailableActions at its default value.
            /// </summary>
            public void Add(IPwObject pwObj, PwObjAction action)
            {
                Add(new ImportObjectAction(pwObj, action));
            }

            public void AddNew(IPwObject pwObj)
            {
                Add(new ImportObjectAction(pwObj, PwObjAction.Create)
                {
                    AvailableActions = PwObjAction.ActionsForNew
                });
            }

            public void AddUnused(IPwObject pwObject)
            {
                // Project objects missing from the import default to Skip, so they are only
                // deleted if Delete is chosen.
                Add(new ImportObjectAction(pwObject, PwObjAction.Skip)
                {
                    AvailableActions = PwObjAction.ActionsForNoMoreExisting
                });
            }
        }

        [DebuggerDisplay("{DebuggerDisplay}")]
        public class ImportObjectAction
        {
            public IPwObject PwObject { get; }
            /// <summary>
            /// Settable so the decision maker can change the choice; GetDispatcher reads it only
            /// when called.
            /// </summary>
            public PwObjAction Action { get; set; }
            public PwObjAction AvailableActions { get; set; }

            public IPwObjectDispatcher GetDispatcher()
            {
                return ActionToDispatchCommand(PwObject, Action);
            }

            public ImportObjectAction(IPwObject pwObject, PwObjAction action)
            {
                PwObject = pwObject;
                Action = action;
            }

            /// <summary>
            /// Shows entries as "Action -&gt; object" in the debugger.
            /// </summary>
            private string DebuggerDisplay => $"{Action} -> {PwObject}";
        }

        public class ObjectWithDiffs : ImportObjectAction
        {
            public IList<ObjectCompareDifference> Differences { get; set; }

            public ObjectWithDiffs(IPwObject pwObject, PwObjAction action,
                IList<ObjectCompareDifference> differences) : base(pwObject, action)
            {
                Differences = differences;
            }
        }

        /// <summary>
        /// Maps each action to its dispatcher; Ask falls through to Skip.
        /// </summary>
        public static IPwObjectDispatcher ActionToDispatchCommand(IPwObject obj,
            PwObjAction action)
        {
            switch (action)
            {
                case PwObjAction.Copy:
                    return new CopyObjectDispatcher(obj);
                case PwObjAction.Skip:
                // An object still at Ask (left undecided) is skipped.
                case PwObjAction.Ask:
                    return new SkipObjectDispatcher(obj);
                case PwObjAction.Update:
                    return new UpdateObjectDispatcher(obj);
                case PwObjAction.UpdateWithoutNominal:
                    return new UpdateObjectWoNominalDispatcher(obj);
                case PwObjAction.UpdateOnlyCustomProperties:
                    return new UpdateCustomPropertiesDispatcher(obj);
                case PwObjAction.Create:
                    return new CreateObjectDispatcher(obj);
                case PwObjAction.Delete:
                    return new DeleteObjectDispatcher(obj);
                default:
                    // For an unknown action no dispatcher is made, and CreateObject would then fail on
                    // the null dispatcher.
                    return null;
            }
        }

        public void BuildObjectsWithinPw(IPwObjAlreadyExistsAction decisionMaker,
            PwObjAction defaultAction, EInspectionMode mode, ECreationTarget creationTarget = ECreationTarget.CURRENT_PIECE)
        {
            // Preparation reorders and filters the container before any comparison, so the
            // compared and created objects are the prepared ones.
            PrepareToBuild(creationTarget, mode);
            if (defaultAction == PwObjAction.Ask || defaultAction == PwObjAction.Copy)
            {
                ProcessExistingObjects();
            }

            var actions = GenerateObjectActions(defaultAction);
            // When the project already holds objects, execution is deferred to the decision
            // maker's callback and runs inside a log transaction. Otherwise the generated actions
            // run at once, even when the list is empty.
            if (ExistingPwObjects?.Keys.Count > 0)
            {
                var existingObjects = ExistingPwObjects.Values.ToList();
                // Names are compared case-insensitively here. For example, with project objects
                // "PT1" and "pt2" and an import holding "PT2", only "PT1" is added as unused.
                foreach (var existingPwObject in
                    existingObjects.FindAll(o => !_d3ddata.PwObjects.Any(po => po.Name.Equals(o.Name, StringComparison.InvariantCultureIgnoreCase))))
                {
                    actions.AddUnused(existingPwObject);
                }

                // With no new, changed or unused objects there is nothing to decide: refresh is
                // re-enabled and an info message is shown instead of running a build.
                if (actions.Count == 0)
                {
                    RefreshEnable(true);
                    SYBETROTools.ShowInfoMsg(Resources.NoChanges);
                    return; //Nothing to do
                }

                decisionMaker.ShowActionsForObjects(actions, confirmedActions =>
                {
                    using (new LogTransaction("ImportAfterDiff", MainWindow))
                    {
                        ExecuteObjActions(confirmedActions);
                    }
                });
                return;
            }

            ExecuteObjActions(actions);
        }

        private void ProcessExistingObjects()
        {
            // A snapshot of the project's objects keyed by name.
            ExistingPwObjects = CPWMeasure.GetExistingPwObjects();
            var renameOrders = new List<RenameOrder>();

            var sw = Stopwatch.StartNew();

            //search objects in the same position
            foreach (var existingKeyVal in ExistingPwObjects)
            {
                // Collects proposals to rename project objects that are absent from the import but
                // sit at the position of an import object.
                SearchSamePositionObject(existingKeyVal, renameOrders);
            }

            sw.Stop();
            Log.Info($"Compare objects positions and rename duration: {sw.Elapsed}");
            if (renameOrders.Any())
            {
                var orders = SelectionCheckBoxesDialog.ShowDialogAndGetSelectedOptions(
                    Resources.DlgTextSelectObjectsToRename,
                    Resources.DlgMessageSelectObjectsToRename,
                    renameOrders,
                    order => order.ObjectName + " -> " + order.NewName);
                // A null result or an empty selection means no renames. Otherwise each chosen
                // rename runs, and the snapshot is read again so its keys carry the new names for
                // the later comparison.
                if (orders != null && orders.Any())
                {
                    orders.ForEach(e => e.Do());
                    ExistingPwObjects = CPWMeasure.GetExistingPwObjects();
                }
            }
        }

        /// <summary>
        /// Proposes renaming one project object to the name of an import object of the same type
        /// whose nominal position is within EqualityToleranceXyz. Only the first match is taken,
        /// and only when the project object's name (compared case-sensitively) is not in the
        /// import.
        /// </summary>
        private void SearchSamePositionObject(KeyValuePair<string, IPwObject> existingKeyVal, List<RenameOrder> renameOrders)
        {
            var existingObj = existingKeyVal.Value;
            if (!_d3ddata.PwObjects.Any(pwo => pwo.Name.Equals(existingObj.Name)))
            {
                var newObject = _d3ddata.PwObjects.FirstOrDefault(e =>
                {
                    if (e.GetPwType() == existingObj.GetPwType() && e is IPositionObject positionNewObj)
                    {
                        if (!string.Equals(e.Name, existingObj.Name) && positionNewObj.Position.Nominal
                                .IsInTolerance(((IPositionObject) existingObj).Position.Nominal, EqualityToleranceXyz))
                        {
                            return true;
                        }
                    }

                    return false;
                });
                if (newObject != null)
                {
                    // The rename makes the existing object match the import object by name, so it
                    // is compared and updated rather than created again.
                    renameOrders.Add(new RenameOrder(existingObj.Name, newObject.Name));
                }
            }
        }

        /// <summary>
        /// Builds one action per import object from its existence in the project and the default
        /// action. An object is omitted when it is unchanged under Ask or Copy, when it is new
        /// under UpdateOnlyCustomProperties, or when an exception other than a type mismatch
        /// occurs.
        /// </summary>
        private ImportObjectActions GenerateObjectActions(PwObjAction defaultAction)
        {
            var actions = new ImportObjectActions();
            foreach (var pwObj in _d3ddata.PwObjects)
            {
                var exists = MsclTools.CheckObjectExist(pwObj.Name);
                try
                {
                    if (exists)
                    {
                        switch (defaultAction)
                        {
                            case PwObjAction.Ask:
                                // Null means unchanged or not in the snapshot, and such an object
                                // gets no action at all.
                                var modifications = GetObjectChanges(pwObj);
                                if (modifications != null)
                                {
                                    actions.AddModified(pwObj, modifications);
                                }

                                break;
                            case PwObjAction.Skip:
                            case PwObjAction.Update:
                            case PwObjAction.UpdateWithoutNominal:
                            case PwObjAction.UpdateOnlyCustomProperties:
                                actions.Add(pwObj, defaultAction);
                                break;
                            case PwObjAction.Copy:
                                // Under Copy an existing object is copied only if it differs; an
                                // identical one is left out.
                                if (GetObjectChanges(pwObj) != null)
                                {
                                    actions.Add(pwObj, defaultAction);
                                }

                                break;
                            default:
                                // Thrown inside the try, so for defaults such as Create or Delete
                                // an existing object is logged by the general catch and left out,
                                // rather than stopping the loop.
                                throw new ArgumentOutOfRangeException(nameof(defaultAction), defaultAction, null);
                        }
                    }
                    else if (defaultAction == PwObjAction.UpdateOnlyCustomProperties)
                    {
                        //there is no sense to create new object, because in this mode we just update Custom-Props for existing objects
                        Log.Warn($"The object named '{pwObj.Name}' will not be added, because the Import-Mode is switched to update only Custom-Properties for exiting objects. This can be changed in the Import-Options of SYBETRO++.");
                    }
                    else
                    {
                        actions.AddNew(pwObj);
                    }
                }
                catch (DifferentObjectTypeException dot)
                {
                    Log.Error(dot);
                    // A name held by an object of another type becomes a Copy, so the import
                    // object is created under a unique name.
                    actions.Add(pwObj, PwObjAction.Copy);
                }
                catch (Exception e)
                {
                    Log.Error(
                        $"Error while comparing Object '{pwObj.Name}' Exception: {e.Message}",
                        e);
                }
            }

            return actions;
        }

        /// <summary>
        /// Runs in a fixed order: measure method, OPR ordering (PW mode only), exclusions,
        /// point-linking options, and finally a new piece if that target was requested.
        /// </summary>
        private void PrepareToBuild(ECreationTarget creationTarget, EInspectionMode mode)
        {
            SelectMeasureMethod();

            if (mode == EInspectionMode.PW)
            {
                SortObjectsByOpr();
            }

            ExcludeObjectsFromBuilding(mode);

            bool linkSrfPtToReference = LinkSrfPtToReference;
            // Linking is requested only when the option is set and the project has at least one
            // reference object. For example, with the option on and a count of 0, both link
            // options below are set "Off".
            if (LinkSrfPtToReference)
            {
                Command.TreeviewReferenceCountGet(out MInt nReference).Execute();
                linkSrfPtToReference = nReference > 0;
            }

            Command.MeasureComparison_PointTrimOptionsCreateUse_Linked_Reference_Object(linkSrfPtToReference ? "On" : "Off").Execute();
            Command.MeasureComparison_PointSurfaceOptionsCreateUse_Linked_Object(linkSrfPtToReference ? "On" : "Off").Execute();
            if (linkSrfPtToReference)
            {
                // The linked object type is set only when linking is on.
                Command.MeasureComparison_PointSurfaceOptionsCreateLinked_ObjectType("Reference Object").Execute();
            }

            if (creationTarget == ECreationTarget.NEW_PIECE)
            {
                Command.PieceNew().Execute();
            }
        }

        /// <summary>
        /// Removes planes that should not be built. In PMP mode these are the planes named by any
        /// object's orientation property. In PW mode with NoAdditionalPlanesImport, these are
        /// planes named in no object's OPR entries, with no sub-objects, and used as a sub-object
        /// by no other object.
        /// </summary>
        private void ExcludeObjectsFromBuilding(EInspectionMode mode)
        {
            var excludedObjs = new List<IPwObject>();

            foreach (var o in _d3ddata.PwObjects)
            {
                if (mode == EInspectionMode.PMP)
                {
                    string orientationName = o.GetCPVal(ObjectCustomProperties.OrientationString);
                    if (!string.IsNullOrWhiteSpace(orientationName))
                    {
                        IPwObject orientationPlane = _d3ddata.GetObject(orientationName);
                        if (orientationPlane != null && orientationPlane.GetPwType() == EObject.TYPE.PLANE)
                        {
                            excludedObjs.Add(orientationPlane);
                        }
                    }
                }
                else if (mode == EInspectionMode.PW)
                {

                    if (NoAdditionalPlanesImport && o.GetPwType() == EObject.TYPE.PLANE)
                    {
                        // Assumes every object in the container is a PwObjectBase, since the cast
                        // would throw otherwise.
                        bool IsUsedByCMM = _d3ddata.PwObjects.Any(obj => ((PwObjectBase) obj).OprObjects.Any(opo => o.Name.Equals(opo.ObjName, StringComparison.InvariantCultureIgnoreCase)));
                        bool IsUsedBySubObj = o.SubObjects.Any() || UsedInSomeSubObjects(o, _d3ddata.PwObjects).Any();
                        if (!IsUsedBySubObj && !IsUsedByCMM) // If no CMM and no usage, exclude
                        {
                            excludedObjs.Add(o);
                        }
                    }
                }
            }

            // Removal happens after the loop, because changing PwObjects while enumerating it
            // would throw.
            excludedObjs.ForEach(o =>
            {
                _d3ddata.PwObjects.Remove(o);
            });
        }

        /// <summary>
        /// Returns the objects that list o among their sub-objects, matching names
        /// case-insensitively. It is evaluated lazily, each time the result is enumerated.
        /// </summary>
        public static IEnumerable<IPwObject> UsedInSomeSubObjects(IPwObject o, IEnumerable<IPwObject> objects)
        {
            return objects.Where(obj => obj.SubObjects.Any(so => o.Name.Equals(so.Name, StringComparison.InvariantCultureIgnoreCase)));
        }

        private void SelectMeasureMethod()
        {
            // Reads the host's current method and parses it case-insensitively; an unparsable
            // value counts as NONE.
            Command.MeasureObjectOptionsMeasurement_MethodGet(out MString measmethod).Execute();
            if (ParseEnum.TryParse(measmethod.Value, true, out EMeasureMethod md))
            {
                MeasureMethod = md;
            }
            else
            {
                MeasureMethod = EMeasureMethod.NONE;
            }

            // With NONE, the remaining enum values are offered. A single value is taken directly;
            // with several, the user picks one, and a cancelled dialog (index -1) leaves NONE.
            if (MeasureMethod == EMeasureMethod.NONE)
            {
                List<EMeasureMethod> measmethodlist = new List<EMeasureMethod>();
                foreach (EMeasureMethod em in Enum.GetValues(typeof(EMeasureMethod)).Cast<EMeasureMethod>())
                {
                    measmethodlist.Add(em);
                }

                measmethodlist.Remove(EMeasureMethod.NONE);

                if (measmethodlist.Count == 1)
                {
                    MeasureMethod = measmethodlist.First();
                }
                else if (measmethodlist.Count > 1)
                {
                    var selectionDialog = new SelectionDialog(Resources.MsgMeasureMethodSelection,
                        measmethodlist.ConvertAll(e => e.ToString()), Resources.TitleSelectMeasureMethod);
                    int index = selectionDialog.ShowDialogAndGetSelectedOption();
                    if (index != -1)
                    {
                        MeasureMethod = measmethodlist[index];
                    }
                }
            }

            // This reads the InspectionMode property, not the mode given to PrepareToBuild.
            if (InspectionMode == EInspectionMode.PW)
            {
                //insert MELLETOR measure methods VWG_... as script favorites
                if (_d3ddata.PwObjects.Any(o => ObjectMeasureMethods.IsProperVwMeasureMethod(((PwObjectBase) o).OprType)))
                {
                    // Every macro in the list is registered as a script favourite once any
                    // object's OprType passes IsProperVwMeasureMethod.
                    foreach (var methodMacro in ObjectMeasureMethods.VwMeasMethods.Value)
                    {
                        Command.Macro_ScriptFavorite(methodMacro.Value.FileName).Execute();
                    }
                }
            }
        }

        /// <summary>
        /// For each object with an OPR property, puts its OPR point names into a fixed order for
        /// its type and writes them back as "type;name1;name2;…". It then chains those points: the
        /// first gets RelativeObject "NONE", and each following point is moved directly after the
        /// previous one in PwObjects and made relative to it.
        /// </summary>
        private void SortObjectsByOpr()
        {
            // ToList takes a snapshot, because the loop reorders PwObjects and the BK branch adds
            // to it.
            foreach (var obj in _d3ddata.PwObjects.Where(o => !string.IsNullOrEmpty(o.GetCPVal(ObjectCustomProperties.OprString))).ToList())
            {
                string oprType = ((PwObjectBase) obj).OprType;
                List<PwObjectBase.Opr> oprObjects = ((PwObjectBase) obj).OprObjects;
                if (!string.IsNullOrEmpty(oprType) && oprObjects.Any())
                {
                    // The array size equals the number of OPR entries. The BA branch writes four
                    // slots and the BH branch three to five; a shorter list is padded to the slots
                    // written, and a point left missing stays null.
                    string[] sortedOprs = new string[oprObjects.Count];
                    if (oprType.Equals("BA", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Array.Resize(ref sortedOprs, Math.Max(sortedOprs.Length, 4));
                        sortedOprs[0] = oprObjects.FirstOrDefault(e => e.Type.Equals("VWG_PRE_PROBING_PT1", StringComparison.InvariantCultureIgnoreCase))?.ObjName;
                        sortedOprs[1] = oprObjects.FirstOrDefault(e => e.Type.Equals("VWG_PRE_PROBING_PT2", StringComparison.InvariantCultureIgnoreCase))?.ObjName;
                        sortedOprs[2] = oprObjects.FirstOrDefault(e => e.Type.Equals("VWG_FORM_PT1", StringComparison.InvariantCultureIgnoreCase))?.ObjName;
                        sortedOprs[3] = oprObjects.FirstOrDefault(e => e.Type.Equals("VWG_FORM_PT2", StringComparison.InvariantCultureIgnoreCase))?.ObjName;
                    }
                    else if (oprType.Equals("BH", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Array.Resize(ref sortedOprs, Math.Max(sortedOprs.Length, 3));
                        sortedOprs[0] = oprObjects.FirstOrDefault(e => e.Type.Equals("VWG_PRE_PROBING_PT1", StringComparison.InvariantCultureIgnoreCase))?.ObjName;
                        sortedOprs[1] = oprObjects.FirstOrDefault(e => e.Type.Equals("VWG_MID_PT", StringComparison.InvariantCultureIgnoreCase))?.ObjName;
                        sortedOprs[2] = oprObjects.FirstOrDefault(e => e.Type.Equals("VWG_FORM_PT1", StringComparison.InvariantCultureIgnoreCase))?.ObjName;
                        if (sortedOprs.Length >= 4)
                        {
                            sortedOprs[3] = oprObjects.FirstOrDefault(e => e.Type.Equals("VWG_TNG_PT", StringComparison.InvariantCultureIgnoreCase))
                                ?.ObjName;
                        }

                        if (sortedOprs.Length >= 5)
                        {
                            sortedOprs[4] = oprObjects.FirstOrDefault(e => e.Type.Equals("VWG_MID_TNG_PT", StringComparison.InvariantCultureIgnoreCase))
                                ?.ObjName;
                        }
                    }
                    else if (oprType.Equals("BK", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string ptname = oprObjects.FirstOrDefault(e => e.Type.Equals("VWG_CUT_PT", StringComparison.InvariantCultureIgnoreCase))?.ObjName;
                        // Adds a comparison point that copies the cut point's data, named after
                        // it; for cut point "P7" the copy is "P7_01". It enters the sequence
                        // second, after the first pre-probing point.
                        var cpt = _d3ddata.ObjectsFactory.CreateComparisonPoint(ptname + "_01");

                        PwObjectBase.Copy(_d3ddata.GetObject(ptname), cpt);
                        _d3ddata.AddObject(cpt);

                        sortedOprs = new[]
                        {
                            oprObjects.FirstOrDefault(e => e.Type.Equals("VWG_PRE_PROBING_PT1", StringComparison.InvariantCultureIgnoreCase))?.ObjName, cpt.Name,
                            oprObjects.FirstOrDefault(e => e.Type.Equals("VWG_FORM_PT1", StringComparison.InvariantCultureIgnoreCase))?.ObjName, ptname
                        };

                        // Records the new point in the object's OPR list at index 1 as a second
                        // pre-probing point, matching its place in sortedOprs.
                        oprObjects.Insert(1, new PwObjectBase.Opr {ObjName = cpt.Name, Type = "VWG_PRE_PROBING_PT2"});
                    }

                    var oprParts = new List<string>(sortedOprs);
                    oprParts.Insert(0, oprType);

                    // String.Join writes a null name as an empty field. For example, a BA object
                    // missing its second pre-probing point gets "BA;p1;;f1;f2".
                    obj.SetCPVal(ObjectCustomProperties.OprString, string.Join(";", oprParts));

                    IPwObject prevOpr = null;
                    foreach (string oprName in sortedOprs)
                    {
                        if (prevOpr == null)
                        {
                            prevOpr = _d3ddata.GetObject(oprName);
                            if (prevOpr != null)
                            {
                                prevOpr.SetCPVal(ObjectCustomProperties.RelativeObject, "NONE");
                            }
                            else
                            {
                                Log.Error(
                                    $"Could not find object \"{oprName}\" used as OPR in sequence: {string.Join(", ", sortedOprs)}.");
                            }
                        }
                        else
                        {
                            // This assumes the first entry was found. If it was not, prevOpr stays
                            // null and the following names are also treated as first entries. A
                            // point that is not found is logged and left out of the chain.
                            IPwObject currObject = _d3ddata.GetObject(oprName);
                            if (currObject == null)
                            {
                                Log.Error(
                                    $"Could not find object \"{oprName}\" used as OPR in sequence: {string.Join(", ", sortedOprs)}.");
                                continue;
                            }

                            _d3ddata.PwObjects.Remove(currObject);
                            // The insert index is taken after the removal, so the order is right
                            // wherever the point stood. For example, [c, a, b] with a chained
                            // before c: removing c gives [a, b], IndexOf(a) is 0, and inserting at
                            // 1 gives [a, c, b].
                            _d3ddata.PwObjects.Insert(_d3ddata.PwObjects.IndexOf(prevOpr) + 1, currObject);
                            currObject.SetCPVal(ObjectCustomProperties.RelativeObject, prevOpr.Name);
                            prevOpr = currObject;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the differences between an import object and the project object with the same
        /// name. It returns null when the name is not in the snapshot or the two are equal, and it
        /// throws DifferentObjectTypeException when their types differ.
        /// </summary>
        private IList<ObjectCompareDifference> GetObjectChanges(IPwObject pwObj)
        {
            if (ExistingPwObjects.TryGetValue(pwObj.Name, out IPwObject existingObj))
            {
                if (pwObj.GetPwType() != existingObj.GetPwType())
                {
                    throw new DifferentObjectTypeException(
                        $"A {existingObj.GetPwType()} with the Name '{pwObj.Name}' already exists! The new Object is a {pwObj.GetPwType()}. SYBETRO++ will try to create the new object with another Name. Please validate your InspectionPlan!");
                }

                var comparer = ComparePwObject(pwObj, existingObj);
                // For changed objects other than circles, rectangles, slots and comparison types,
                // a warning is logged when project objects use the existing object as a
                // sub-object.
                if (!comparer.AreEqual && pwObj.GetPwType() != EObject.TYPE.CIRCLE &&
                    pwObj.GetPwType() != EObject.TYPE.RECTANGLE &&
                    pwObj.GetPwType() != EObject.TYPE.SLOT &&
                    !EObject.IsComparison(pwObj.GetPwType()))
                {
                    var usedInSomeSubObjects = UsedInSomeSubObjects(existingObj, ExistingPwObjects.Select(o => o.Value).ToList()).ToList();
                    if (usedInSomeSubObjects.Any())
                    {
                        Log.Warn(
                            $"Object \"{existingObj.Name}\", is used in other object as dependency ({string.Join(";", usedInSomeSubObjects)}), after update dependency will be removed.");
                    }
                }

                if (!comparer.AreEqual)
                {
                    return comparer.Differences;
                }
            }

            return null;
        }

        /// <summary>
        /// Auto update and end-on-error are set "On" whatever they were before. Only the two
        /// options flagged by PreCreateObjects are restored conditionally.
        /// </summary>
        private void PostCreateObjects()
        {
            _d3ddata.PostCreateObjects();
            Command.ProjectUpdateAuto_Update("On").Execute(); // switch auto update on
            Command.MacroEnd_On_Error("On").Execute(); // switch macro end on error on
            RefreshEnable(true);

            if (_SwitchFeatureOptionsCreateDependenciesOff)
            {
                Command.FeatureOptionsCreate_Dependencies("Off").Execute();
            }

            if (_SwitchDisplayUpdateStatusWhenUpdateDeactivatedOn)
            {
                Command.TreeviewOptionsDisplayUpdate_Status_When_Update_Deactivated("On").Execute();
            }
        }

        /// <summary>
        /// Signals a name clash between objects of different types. GenerateObjectActions catches
        /// it and turns the object into a Copy.
        /// </summary>
        [Serializable]
        public class DifferentObjectTypeException : Exception
        {
            public DifferentObjectTypeException()
            {
            }

            public DifferentObjectTypeException(string message) : base(message)
            {
            }

            public DifferentObjectTypeException(string message, Exception inner) : base(message, inner)
            {
            }

            protected DifferentObjectTypeException(SerializationInfo info, StreamingContext context) : base(info,
                context)
            {
            }
        }

        #endregion

        #region Create Object In PolyWorks

        private void ExecuteObjActions(ImportObjectActions actions)
        {
            // Keyed by object name, so the creation passes can check pending sub-objects by name.
            var objectsToCreate = new Dictionary<string, IPwObjectDispatcher>();
            foreach (var action in actions)
            {
                try
                {
                    objectsToCreate.Add(action.PwObject.Name, action.GetDispatcher());
                }
                catch (ArgumentException e)
                {
                    // Dictionary.Add throws on a duplicate name, so only the first action for a
                    // name is kept. For example, with two "PT1" entries the second is logged and
                    // dropped.
                    Log.Error($"Given object '{action.PwObject}' already exists in collection: {e}");
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }

            ExecuteObjActions(objectsToCreate);
        }

        private void ExecuteObjActions(IDictionary<string, IPwObjectDispatcher> objectsToCreate)
        {
            // Every path through this method runs PreCreateObjects first and PostCreateObjects at
            // the end, so the host options are always changed and then reset.
            PreCreateObjects();

            if (CreateLayers)
            {
                var createLayers = new Command();
                // The first Execute fills layerNameAll, which the loop below uses to skip layers
                // that already exist.
                createLayers.Append(Command.LayerNameAllGet(out MStringList layerNameAll)).Execute();

                // Each distinct non-empty value of the objects' Set property becomes a layer if
                // the project lacks one by that name.
                foreach (var layerName in objectsToCreate.Values.Select(o => o.Obj.GetCPVal(ObjectCustomProperties.Set)).Distinct())
                {
                    if (!string.IsNullOrEmpty(layerName))
                    {
                        if (!layerNameAll.IsValueProper() || !layerNameAll.Value.Contains(layerName))
                        {
                            createLayers.Append(Command.LayerCreate(layerName));
                        }
                    }
                }

                createLayers.Append(Command.TreeviewOptionsDisplayLayer_Colors("On"));

                createLayers.Execute();
            }

            FormProgressBar.SingleInstance.Start(Resources.CreatingObjects, objectsToCreate.Count, MainWindow);

            int level;
            // Each pass tries the types in a fixed order and creates an object only once none of
            // its sub-objects is still pending, so later steps in the same pass can use objects
            // made by earlier ones. Passes stop when the dictionary is empty or after 19 passes.
            for (level = 1; objectsToCreate.Count > 0 && level < 20; level++)
            {
                CreateObjects(objectsToCreate, o => o.Obj.GetPwType() == EObject.TYPE.CROSS_SECTION);
                CreateObjects(objectsToCreate, o => o.Obj is PwComparisonPoint);
                CreateObjects(objectsToCreate, o => o.Obj.GetPwType() == EObject.TYPE.FLUSH_GAP);
                CreateObjects(objectsToCreate, o => EObject.IsFeature(o.Obj.GetPwType()));
                CreateObjects(objectsToCreate, o => o.Obj.GetPwType() == EObject.TYPE.DISTANCE);
                CreateObjects(objectsToCreate, o => o.Obj.GetPwType() == EObject.TYPE.ANGLE);
                CreateObjects(objectsToCreate, o => o.Obj.GetPwType() == EObject.TYPE.RPS_FEATURE_POINT);
                CreateObjects(objectsToCreate, o => o.Obj.GetPwType() == EObject.TYPE.RPS_SURFACE_POINT);
                // The final step takes every remaining type whose references are already created.
                CreateObjects(objectsToCreate, o => true);
            }

            if (objectsToCreate.Count > 0)
            {
                Log.Error(
                    "Some Objects was not created, maybe because of Reference-Loops! Objects will be now created without checking References.");
                // Anything still pending, such as two objects that reference each other, is
                // created in dictionary order without the reference check.
                foreach (var o in objectsToCreate.Values)
                {
                    CreateObject(o);
                }
            }

            FormProgressBar.SingleInstance.End();
            PostCreateObjects();
        }

        private void CreateObjects(IDictionary<string, IPwObjectDispatcher> objectsToCreate,
            Func<IPwObjectDispatcher, bool> predicate)
        {
            // ToArray takes a snapshot, because matching entries are removed during the loop.
            foreach (var o in objectsToCreate.Values.Where(predicate).ToArray())
            {
                if (!HasUncreatedReference(objectsToCreate, o.Obj))
                {
                    // The entry is removed before the object is created, so objects that reference
                    // it are unblocked for the following steps.
                    objectsToCreate.Remove(o.Obj.Name);
                    FormProgressBar.SingleInstance.ProgressInc();
                    CreateObject(o);
                }
            }
        }

        /// <summary>
        /// True while any named sub-object is still waiting in the dictionary. Sub-objects outside
        /// this import, and unnamed ones, never block. Matching uses the dictionary's comparer,
        /// which is case-sensitive by default.
        /// </summary>
        private static bool HasUncreatedReference(IDictionary<string, IPwObjectDispatcher> objectsToCreate, IPwObject o)
        {
            foreach (var sob in o.SubObjects)
            {
                if (sob.Name != null && objectsToCreate.ContainsKey(sob.Name))
                {
                    return true;
                }
            }

            return false;
        }

        private void CreateObject(IPwObjectDispatcher o)
        {
            try
            {
                // The container is the storage every dispatcher builds its command from; a null
                // command means nothing is run.
                var cmd = o.GetDispatchCommand(_d3ddata);
                if (cmd != null)
                {
                    // A failed command is logged and the run goes on with the other objects.
                    if (!cmd.Execute())
                        Log.Info($"MSCL-Error while creating object '{o.Obj.Name}'!");
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged per object, so one failing object does not stop the
                // creation of the rest.
                Log.Error("Error creating object - " + o.Obj.Name, e);
            }
        }

        #endregion
    }
}
