/*
 * Defines the object type enumeration with name and category helpers, and CD3DClass, which holds
 * an inspection plan's objects in one ordered list looked up by name regardless of case. Objects
 * enter through AddObject, which keeps names distinct, or through the GetOrCreate methods, which
 * need ObjectsFactory set. After parsing, PostParse checks the OPR strings of comparison points
 * and, in PMP mode, adds points for them, then lets each object finish against the whole container
 * and merges in the sub objects produced. The mirror methods build deep copies reflected across
 * the ZX plane with L and R swapped in names, and RemoveLeftOrRightObjects filters the list by the
 * sign of nominal y.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using SYBETRO.PW.CustomProperties;
using SYBETRO.Tools;
using SYBETRO.Tools.LoggingSystem;
using SYBETRO.Tools.Math;

namespace SYBETRO.PW.PWObjects
{
    public static class EObject
    {
        public enum TYPE
        {
            /// <summary>
            /// Returned by FromString for an unknown name.
            /// </summary>
            NONE = -1,
            POINT = 0,
            LINE = 1,
            CIRCLE = 2,
            RECTANGLE = 3,
            PLANE = 4,
            SLOT = 5,
            ELLIPSE = 6,
            POLYGON = 7,
            CYLINDER = 8,
            CONE = 9,
            SPHERE = 10,
            CROSS_SECTION = 11,
            TRIM_POINT = 12,
            HEMMED_EDGE = 13,
            COMPARISON_POINT = 14,
            FLUSH_GAP = 15,
            RPS_FEATURE_POINT = 16,
            RPS_SURFACE_POINT = 17,
            NUMERICAL_CUSTOM_MEASUREMENT = 18,
            QUALITATIVE_CUSTOM_MEASUREMENT = 19,
            DISTANCE = 20,
            ANGLE = 21
        }
        public static bool IsComparison(TYPE t) { return t == TYPE.COMPARISON_POINT || t == TYPE.TRIM_POINT || t == TYPE.HEMMED_EDGE; }
        /// <summary>
        /// Relies on the enum order: values 0 to 10, POINT through SPHERE, are features; e.g.
        /// CROSS_SECTION (11) and NONE (-1) are not.
        /// </summary>
        public static bool IsFeature(this TYPE t) { return ((int)t) >= (int)TYPE.POINT && ((int)t) <= (int)TYPE.SPHERE; }
        /// <summary>
        /// returns the name of the type or "NONE"
        /// </summary>
        public static string ToString(TYPE t) { return Enum.GetName(typeof(TYPE), t) ?? "NONE"; }
        /// <summary>
        /// returns TYPE.NONE if not found
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static TYPE FromString(string s)
        {
            // Compares each enum name with s ignoring case, so 'circle' gives CIRCLE; null or any
            // unmatched string falls through to NONE.
            foreach (TYPE t in Enum.GetValues(typeof(TYPE)))
            {
                string name = Enum.GetName(typeof(TYPE), t);
                if (name != null && name.Equals(s, StringComparison.InvariantCultureIgnoreCase))
                    return t;
            }
            return TYPE.NONE;
        }
    }

    [Serializable]
    public class CD3DClass : IStorage
    {

        private static readonly DLog.Logger Log = DLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Order matters because SetOprFeatures inserts points at fixed positions; names added
        /// through AddObject are kept distinct regardless of case.
        /// </summary>
        public List<IPwObject> PwObjects { get; set; }

        public CD3DClass()
        {
            PwObjects = new List<IPwObject>();
        }

        /// <summary>
        /// Call once after all objects are parsed: OPR features are set first, then each object
        /// finishes against the complete container, then the sub objects it produced are merged in.
        /// </summary>
        public void PostParse(EInspectionMode measureMode = EInspectionMode.EXTRACT)
        {
            // This shared static list is cleared so the warning below lists only the comparison
            // points recorded during this pass.
            PwComparisonPoint.CmpsWithPlanesLinked.Clear();

            SetOprFeatures(measureMode);//set OPR features of comparison points

            // Sub objects are collected here and added after the loop, because adding to PwObjects
            // while it is enumerated would throw.
            var addedSubObjects = new List<IPwObject>();
            foreach(var pwObj in PwObjects)
                (pwObj as PwObjectBase)?.AfterAllObjectsParsed(this, addedSubObjects);

            if (PwComparisonPoint.CmpsWithPlanesLinked.Any())
            {
                Log.Warn(string.Format(Properties.Resources.WarnCmpsWithPlanesLinked, string.Join(", ", PwComparisonPoint.CmpsWithPlanesLinked)), "PostParse");
            }

            foreach (var addedSubObject in addedSubObjects)
            {
                // Skips any sub object whose name is already taken, ignoring case; since the list
                // grows as it goes, a second added sub object with the same name is skipped too.
                if(PwObjects.All(pwo => !pwo.Name.Equals(addedSubObject.Name, StringComparison.InvariantCultureIgnoreCase)))
                    PwObjects.Add(addedSubObject);
            }
        }

        /// <summary>
        /// Objects that are not PwObjectBase are passed over here and in the other post passes.
        /// </summary>
        public void PostLoad()
        {
            foreach (var pwObject in PwObjects)
                (pwObject as PwObjectBase)?.AfterAllObjectsLoaded(this);
        }

        public void PostCreateObjects()
        {
            foreach (var pwObject in PwObjects)
            {
                var pwObj = pwObject as PwObjectBase;
                // Only objects flagged as created or modified get the after-creation step.
                if (pwObj != null && pwObj.WasCreatedOrModified)
                    pwObj.AfterAllObjectsCreated(this);
            }
        }

        #region +++++++ OBJECTS +++++++

        /// <summary>
        /// A free name means the object is added; an equal object already holding the name means
        /// nothing is added; otherwise the new object takes the first free suffix from _2 up, e.g.
        /// P1_2, or P1_3 when P1_2 is taken, and is then added.
        /// </summary>
        public void AddObject(IPwObject obj)
        {
            if (!AddObjectIfNotExists(obj))
            {
                //solve the problem of a same object defined twice with different information by adding a new object and changing the current objetc's name
                int suff = 1;
                string name;
                do
                {
                    suff++;
                    name = $"{obj.Name}_{suff}";
                } 
                while (GetObject(name) != null);
                Log.Error("The object '" + obj.Name + "' could not be imported more than once! SYBETRO++ will try to add the Object as " + name + ". "
                    + "Maybe not all references to this object will be valid! Please validate you InspectionPlan to avoid this problem!", "AddObject");
                obj.Name = name;

                PwObjects.Add(obj);
            }
        }

        private bool AddObjectIfNotExists(IPwObject obj)
        {
            SYBETROTools.Assert(obj != null, "Object is null");
            // Null is rejected here after the assertion.
            if (obj==null)
                return false;

            var pwObj = GetObject(obj.Name);

            if (pwObj == null)
            {
                PwObjects.Add(obj);
                return true;
            }

            // With an existing object of the same name, the answer depends only on whether the two
            // compare equal; an equal duplicate is not added and the existing instance stays.
            var comparisonResult = CPolyWorksBase.ComparePwObject(obj, pwObj, false);
            if(comparisonResult.AreEqual)
                Log.Info("The object '" + obj.Name + "' is defined more than once, but instances are equal.", "AddObjectIfNotExists");
            return comparisonResult.AreEqual;
        }

        public IPwObject GetObject(string name)
        {
            // Returns the first object whose name matches ignoring case, or null.
            return PwObjects.Find(o => o.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
        }
        
        /// <summary>
        /// Must be set before any GetOrCreate call, and before PostParse in PMP mode, which creates
        /// points through it.
        /// </summary>
        public PwObjectsFactory ObjectsFactory { get; set; }

        /// <summary>
        /// Needs ObjectsFactory to be set
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IComparisonPoint GetOrCreateComparisonPoint(string name)
        {
            return GetOrCreateObject<PwComparisonPoint>(name, ObjectsFactory);
        }

        public ITrimPoint GetOrCreateTrimPoint(string name)
        {
            return GetOrCreateObject<PwTrimPoint>(name, ObjectsFactory);
        }

        public IHemmedEdge GetOrCreateHemmedEdge(string name)
        {
            return GetOrCreateObject<PwHemmedEdge>(name, ObjectsFactory);
        }

        public ICircle GetOrCreateCircle(string name)
        {
            return GetOrCreateObject<PwCircle>(name, ObjectsFactory);
        }

        public ISphere GetOrCreateSphere(string name)
        {
            return GetOrCreateObject<PwSphere>(name, ObjectsFactory);
        }

        public ISlot GetOrCreateSlot(string name)
        {
            return GetOrCreateObject<PwSlot>(name, ObjectsFactory);
        }

        public IRectangle GetOrCreateRectangle(string name)
        {
            return GetOrCreateObject<PwRectangle>(name, ObjectsFactory);
        }

        public IPlane GetOrCreatePlane(string name)
        {
            return GetOrCreateObject<PwPlane>(name, ObjectsFactory);
        }

        public IPolygon GetOrCreatePolygon(string name)
        {
            return GetOrCreateObject<PwPolygon>(name, ObjectsFactory);
        }

        public ICylinder GetOrCreateCylinder(string name)
        {
            return GetOrCreateObject<PwCylinder>(name, ObjectsFactory);
        }

        public ICone GetOrCreateCone(string name)
        {
            return GetOrCreateObject<PwCone>(name, ObjectsFactory);
        }

        public IPoint GetOrCreatePoint(string name)
        {
            return GetOrCreateObject<PwPoint>(name, ObjectsFactory);
        }

        /// <summary>
        /// Only used during post processing, but not added to PwObject container
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IPoint GetOrCreatePointNoAdd(string name)
        {
            // The point is not stored, so a later GetObject with this name will not find it, and
            // each call makes a new point unless a PwPoint of that name is already in the list.
            return GetOrCreateObject<PwPoint>(name, ObjectsFactory, addToCollection:false);
        }

        public ICrossSection GetOrCreateCrossSection(string name)
        {
            return GetOrCreateObject<PwCrossSection>(name, ObjectsFactory);
        }

        public IFlushGap GetOrCreateFlushGap(string name)
        {
            return GetOrCreateObject<PwFlushGap>(name, ObjectsFactory);
        }

        public IAngle GetOrCreateAngle(string name)
        {
            return GetOrCreateObject<PwAngle>(name, ObjectsFactory);
        }

        public ILine GetOrCreateLine(string name)
        {
            return GetOrCreateObject<PwLine>(name, ObjectsFactory);
        }

        public IDistance GetOrCreateDistance(string name)
        {
            return GetOrCreateObject<PwDistance>(name, ObjectsFactory);
        }

        /// <summary>
        /// Unlike GetOrCreateObject, an existing object of another type under this name is cast
        /// directly, so the cast throws InvalidCastException; the bound name and align flags are
        /// used only when creating.
        /// </summary>
        public IRpsFeaturePoint GetOrCreateRpsFeaturePoint(string name, string boundedObjName, bool xAlign=true, bool yAlign=true, bool zAlign=true)
        {
            var obj = GetObject(name);
            if (obj == null)
            {
                var newObj = ObjectsFactory.CreateRpsFeaturePoint(name, boundedObjName, xAlign, yAlign, zAlign);
                AddObject(newObj);
                return newObj;
            }
            return (IRpsFeaturePoint) obj;
        }

        public IRpsSurfacePoint GetOrCreateRpsSurfacePoint(string name)
        {
            var obj = GetObject(name);
            if (obj == null)
            {
                var newObj = ObjectsFactory.CreateRpsSurfacePoint(name);
                AddObject(newObj);
                return newObj;
            }
            return (IRpsSurfacePoint) obj;
        }

        /// <summary>
        /// If the name is missing, or held by an object that is not T, the factory makes a new T;
        /// in the second case AddObject finds the name taken and, unless the two compare equal,
        /// stores the new one as Name_2 or similar, the name the returned object then carries.
        /// </summary>
        public T GetOrCreateObject<T>(string name, PwObjectsFactory factory, bool addToCollection=true) where T : PwObjectBase, new()
        {
            var obj = GetObject(name) as T;
            if (obj == null)
            {
                var newObj = factory.Create<T>(name);
                if(addToCollection)
                    AddObject(newObj);
                return newObj;
            }
            return obj;
        }
        #endregion

        #region +++++++ MIRROR +++++++

        /// <summary>
        /// Returns a copy reflected across the ZX plane by negating y on the copy only; the
        /// original stays untouched because the copy comes from serialization. If serialization
        /// fails, null comes back and none of the branches run.
        /// </summary>
        public static IPwObject CreateMirrorObject(IPwObject obj, bool isEvlelix = false)
        {
            var pwObjMirrored = CreateDeepCopy(obj, isEvlelix);

            // New vectors replace the nominal and measured normals, so only y flips, e.g. (0, 1,
            // 0) becomes (0, -1, 0).
            if (pwObjMirrored is INormalDirObject normalDir)
            {
                if (normalDir.Normal.Nominal != null)
                    normalDir.Normal.Nominal = new Vec3D(
                        normalDir.Normal.Nominal.x, -1.0 * normalDir.Normal.Nominal.y, normalDir.Normal.Nominal.z
                        );
                if (normalDir.Normal.Measured != null)
                    normalDir.Normal.Measured = new Vec3D(
                        normalDir.Normal.Measured.x, -1.0 * normalDir.Normal.Measured.y, normalDir.Normal.Measured.z
                        );
            }

            if (pwObjMirrored is IRectangle rectangle)
            {
                if (rectangle.LengthOrientation.Nominal != null)
                    rectangle.LengthOrientation.Nominal = new Vec3D(rectangle.LengthOrientation.Nominal.x, -1.0 * rectangle.LengthOrientation.Nominal.y, rectangle.LengthOrientation.Nominal.z);
                if (rectangle.LengthOrientation.Measured != null)
                    rectangle.LengthOrientation.Measured = new Vec3D(rectangle.LengthOrientation.Measured.x, -1.0 * rectangle.LengthOrientation.Measured.y, rectangle.LengthOrientation.Measured.z);
            }

            if (pwObjMirrored is IPositionObject positionObj)
            {
                // Only the nominal position is mirrored, changed in place on the copied vector.
                positionObj.Position.Nominal.y = positionObj.Position.Nominal.y * -1.0;
            }

            if (pwObjMirrored is IRpsFeaturePoint rps)
            {
                rps.Point.Nominal.y = rps.Point.Nominal.y * -1.0;
                // OtherObjects is taken over from the original object as it is, not mirrored.
                rps.OtherObjects = ((IRpsFeaturePoint)obj).OtherObjects;
            }

            if (pwObjMirrored is ICylinder cylinder)
            {
                // Cylinder midpoints are mirrored in place on the copied vectors, including
                // measured values; the direction is the cylinder's normal, mirrored above.
                cylinder.MidPoint.Nominal.MirrorByZXPlane();
                cylinder.MidPoint.Measured.MirrorByZXPlane();
            }

            return pwObjMirrored;
        }

        /// <summary>
        /// Renames specific positions of the object name
        /// currently updated: position 2 (1-based index), position 11 (1-based index) !!!
        /// </summary>
        /// <param name="name"></param>
        /// <param name="ignoreRenamingPosition10">if set, renaming of the character at index 10 will be skipped</param>
        /// <param name="isEvlelix"></param>
        /// <returns></returns>
        public static void ProcessMirroredName(ref string name, bool ignoreRenamingPosition10, bool isEvlelix)
        {
            // Null or empty names stay unchanged; otherwise either the Evlelix ending rule or the
            // fixed-index rule applies, never both, and only upper-case L and R are swapped.
            if(string.IsNullOrEmpty(name))
                return;

            if (isEvlelix) // for Evlelix plans the function relay only on swapping letters 'L' and 'R' in the end of name
            {
                var addedRight = string.Empty;

                // Only a final L or R is swapped, e.g. 'HOLE_L' becomes 'HOLE_R'; any other ending
                // leaves the name as it was and is logged.
                if(name.EndsWith("L"))
                    addedRight = "R";
                else if (name.EndsWith("R"))
                    addedRight = "L";

                if(addedRight.Length == 1)
                    name = name.Remove(name.Length - 1);
                else
                    Log.Debug($"Mirrored name could not be edited: \"{name}\"", "ProcessMirroredName"); 

                name = name + addedRight;
                return;
            }

            // mirror a character on 2nd position of text 
            if (name.Length > 1 && (name[1] == 'L' || name[1] == 'R'))
                name = name.Remove(1,1).Insert(1, name[1]=='L'?"R":"L");

            // mirror a character on 11th position of text
            if(ignoreRenamingPosition10)
                return;

            // Index 10 is the eleventh character, e.g. 'XL12345678R' becomes 'XR12345678L', or
            // 'XR12345678R' when ignoreRenamingPosition10 is set; names of ten characters or fewer
            // get only the index 1 swap.
            if (name.Length > 10)
            {
                if (name[10] == 'L' || name[10] == 'R')
                    name = name.Remove(10, 1).Insert(10, name[10]=='L'?"R":"L");
            }
        }

        /// <summary>
        /// Round-trips the object through BinaryFormatter to get an independent copy, then renames
        /// the copy and every name it refers to. Any exception becomes a failed assertion; the
        /// result is then null, or the copy as far as it was renamed if the failure came after
        /// deserialization.
        /// </summary>
        private static IPwObject CreateDeepCopy(IPwObject obj, bool isEvlelix)
        {
            PwObjectBase mirroredObject = null;
            try
            {
                using (var ms = new MemoryStream())
                {
                    var bf = new BinaryFormatter();

                    bf.Serialize(ms, obj);
                    ms.Position = 0;

                    mirroredObject = bf.Deserialize(ms) as PwObjectBase;

                    if (mirroredObject != null)
                    {
                        var mirroredName = mirroredObject.Name;
                        ProcessMirroredName(ref mirroredName, // ignore renaming on 10th position for RPS points
                            mirroredObject.GetPwType() == EObject.TYPE.RPS_FEATURE_POINT, isEvlelix);

                        mirroredObject.Name = mirroredName; //<= Name of more less any PwObject must be first renamed

                        

                        if (mirroredObject.GetPwType() == EObject.TYPE.RPS_FEATURE_POINT)
                        {
                            // The bound object of an RPS point gets both positions swapped, unlike
                            // the point itself.
                            var mirroredBoundedObjectName = ((IRpsFeaturePoint)mirroredObject).BoundObject.Name;
                            ProcessMirroredName(ref mirroredBoundedObjectName, false, isEvlelix);
                            ((IRpsFeaturePoint)mirroredObject).BoundObject.Name = mirroredBoundedObjectName;
                        }

                        // Custom property values are read from the original and written onto the
                        // copy, so the OprString below starts from the original's value.
                        foreach (var property in ObjectCp.Properties)
                        {
                            mirroredObject.SetCPVal(property, obj.GetCPVal(property));
                        }

                        var objOprString = mirroredObject.GetCPVal(ObjectCustomProperties.OprString);

                        //Update OprString to point on mirroed objects updated names
                        if (!string.IsNullOrEmpty(objOprString))
                        {
                            // The first entry is the measure method and the rest are object names,
                            // so only entries from index 1 are mirrored: 'BA;PL1;PR2' becomes
                            // 'BA;PR1;PL2'.
                            var objOprS = objOprString.Split(';');
                            for (int prop = 1; prop < objOprS.Length; prop++)
                                ProcessMirroredName(ref objOprS[prop], false, isEvlelix);

                            mirroredObject.SetCPVal(ObjectCustomProperties.OprString, string.Join(";", objOprS));
                        }

                        //update names of oprObjects, such as Planes and Axes
                        foreach (var opr in mirroredObject.OprObjects)
                        {
                            var sName = opr.ObjName;
                            ProcessMirroredName(ref sName, false, isEvlelix);
                            opr.ObjName = sName;
                        }

                        //update SubObjects (an RPS point's only sub object is its bound object, renamed above)
                        if (mirroredObject.SubObjects != null && mirroredObject.GetPwType() != EObject.TYPE.RPS_FEATURE_POINT)
                            foreach (var sub in mirroredObject.SubObjects)
                            {
                                // Sub object names are passed by reference, so each is renamed in
                                // place.
                                ProcessMirroredName(ref sub.Name, false, isEvlelix);
                            }

                    }
                }



            }
            catch (Exception e)
            {
                SYBETROTools.Assert(false,
                    $"Could not create deep copy of object '{obj.Name}'. {e}");
            }
            
            return mirroredObject;
        }
        #endregion

        /// <summary>
        /// When setName is non-empty and ends pw_layer_name, setName is removed and trailing white
        /// space trimmed, e.g. 'DOOR_LH' with '_LH' gives 'DOOR'; otherwise the name comes back
        /// unchanged.
        /// </summary>
        public static string ConvertPwName(string pw_layer_name, string setName)
        {
            //ConvertPwName function convert pw_layer_name to component name, according to the rules in the documentation(point's 'Component name' 'Conversion').
            if (!string.IsNullOrEmpty(setName) && pw_layer_name.EndsWith(setName))
            {
                return pw_layer_name.Replace(setName, string.Empty).TrimEnd(new char[] { });
            }

            return pw_layer_name;
        }

        /// <summary>
        /// Removes objects (and all sub objects) left or right of the x plane
        /// </summary>
        /// <param name="removeLeft"></param>
        /// <param name="removeRight"></param>
        /// <param name="removeZero">Remove objects on both (left and right) sides of the part.</param>
        public void RemoveLeftOrRightObjects(bool removeLeft, bool removeRight, bool removeZero)
        {
            // Nothing is removed unless left or right is requested; removeZero on its own does
            // nothing.
            if (!removeLeft && !removeRight) return;

            var objectsToRemove = new List<IPwObject>();

            try
            {
                foreach (var obj in PwObjects)
                {
                    // Each object is classed by the sign of its nominal y: below zero is left,
                    // above zero is right, and zero is the middle.
                    var pos = obj.GetNominalYPositioning();
                        if (Positionings.HasGtAndLt(pos))
                            Log.Warn("The Object '" + obj.Name +
                                     "' has Elements on both sides. Maybe this will cause problems when importing only one side.","RemoveLeftOrRightObjects");
                        else if(Positionings.UndefinedOrNotProper(pos))
                            Log.Warn("The Left/Right Positioning of the Object '" + obj.Name + "' could not be resolved! Maybe it will not be imported!", "RemoveLeftOrRightObjects");

                        //decide Objects to remove (either left (lt 0), right (gt 0) or zero)
                        if (pos == Positioning.LtZero & removeLeft)
                        {
                            objectsToRemove.Add(obj);
                        }
                        if (pos == Positioning.GtZero & removeRight)
                        {
                            objectsToRemove.Add(obj);
                        }
                        if (pos == Positioning.Zero & removeZero)
                        {
                            objectsToRemove.Add(obj);
                        }
                }

                //find parent kept, but with child removes, and remove the parent as well...
                if (objectsToRemove.Count > 0)
                {
                    // Objects marked for removal that are among the eldest sub objects of a kept
                    // object are kept after all. Except is enumerated once, before PwObjects
                    // changes.
                    var objectsLeftOrRight = PwObjects.Except(objectsToRemove); 
                    var eldestObjects = new List<IPwObject>();
                    foreach (var o in objectsLeftOrRight)
                        eldestObjects.AddNotNull(o.GetEldestSubObjectsRecursive());

                    var intersection = eldestObjects.Intersect(objectsToRemove);
                    foreach (var p in intersection)
                    {
                        Log.Info("The Object '" + p.Name + "' will be imported anyway because it used by an Object from the other side.","RemoveLeftOrRightObjects");
                        objectsToRemove.Remove(p);
                    }
                }

                // Removal happens only after all decisions; an exception anywhere is logged, and
                // objects removed up to that point stay removed.
                foreach (var obj in objectsToRemove)
                {
                    Log.Info("The Object '" + obj.Name + "' will not be imported beacuse of Left/Right filtering.","RemoveLeftOrRightObjects");
                    PwObjects.Remove(obj);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "RemoveLeftOrRightObjects");
            }
        }
        
        /// <summary>
        /// Pairs a point built in SetOprFeatures with the list index where it is to be inserted.
        /// </summary>
        private struct SObject
        {
            public int index;
            public IPwObject pw_obj;
        }


        /// <summary>
        /// For each comparison point with an OPR string, checks the method in the first entry and
        /// clears the string if the mode does not allow it. In PMP mode each referenced comparison
        /// point is renamed with '_SRF' and a new point under its old name, linked back through
        /// ConnectedSurfacePoint, is queued for its index; e.g. 'BA;CP1' leaves 'CP1_SRF' and
        /// inserts a new point 'CP1'.
        /// </summary>
        private void SetOprFeatures(EInspectionMode measureMode)
        {
            try
            {
                var pw_obj_list = new List<SObject>();

                foreach (var cmp_pwobj in PwObjects)
                {
                    if (cmp_pwobj.GetPwType() == EObject.TYPE.COMPARISON_POINT)
                    {
                        var opr_string = cmp_pwobj.GetCPVal(ObjectCustomProperties.OprString);
                        if (!string.IsNullOrEmpty(opr_string))
                        {
                            var opr_string_splited = opr_string.Split(';');

                            // PMP mode accepts BM, BH, BD, BK and BA; other modes accept only BA,
                            // BH and BK. Split always yields at least one entry, so index 0
                            // exists.
                            if (!(measureMode == EInspectionMode.PMP ?
                                new List<string>() { "BM", "BH", "BD", "BK", "BA" }.Contains(opr_string_splited[0]) :
                                new List<string>() { "BA", "BH", "BK" }.Contains(opr_string_splited[0])
                                ))
                            {
                                Log.Warn("Given measure method is not supported: \"" + opr_string_splited[0] + "\"", "SetOprFeatures");
                                cmp_pwobj.SetCPVal(ObjectCustomProperties.OprString, string.Empty);
                            }
                            else
                            {
                                if (measureMode == EInspectionMode.PMP)
                                {
                                    for (var j = 1; j < opr_string_splited.Length; j++)
                                    {
                                        // Names that do not resolve to a comparison point are
                                        // skipped. A point named twice is converted once, since
                                        // after its rename the old name is not found again until
                                        // the new points are inserted.
                                        var pwCmpObj = GetObject(opr_string_splited[j]) as IComparisonPoint;
                                        if (pwCmpObj != null)
                                        {
                                            //add point (connected to surface point) to oprFeatures, which are not connected to surface point (ScanP created from BA or TA)
                                            var pwNewObj = ObjectsFactory.CreatePoint(pwCmpObj.Name);
                                            pwNewObj.Position.Nominal = pwCmpObj.Position.Nominal;
                                            foreach (var property in ObjectCp.Properties)
                                            {
                                                pwNewObj.SetCPVal(property, pwCmpObj.GetCPVal(property));
                                            }

                                            // Flags come from the comparison point whose OPR
                                            // string names this point, not from the referenced
                                            // point.
                                            pwNewObj.Flags = cmp_pwobj.Flags;
                                            // The index is found by exact name before the rename,
                                            // so it is the referenced point's current position.
                                            var newObj = new SObject
                                            {
                                                index =
                                                PwObjects.FindIndex(p => p.Name == pwNewObj.Name),
                                                pw_obj = pwNewObj
                                            };
                                            pw_obj_list.Add(newObj);

                                            pwCmpObj.Name += "_SRF";
                                            pwNewObj.SetCPVal(ObjectCustomProperties.ConnectedSurfacePoint,
                                                pwCmpObj.Name);

                                            
                                            PwObjectBase.Copy(pwCmpObj, pwNewObj, PwPoint.ConvertDimensionName, true, false);
                                        }
                                    }
                                }

                                // The names are written back unchanged, so after a PMP rename the
                                // entries name the new points, not the '_SRF' ones.
                                cmp_pwobj.SetCPVal(ObjectCustomProperties.OprString, string.Join(";", opr_string_splited));
                            }
                            
                        }

                    }
                }

                // Inserting in descending index order keeps the positions of the points still to
                // insert; each new point lands before its renamed surface point.
                pw_obj_list.Sort(
                    (v1,
                        v2) => v2.index.CompareTo(v1.index));

                foreach (var pwObjOPR in pw_obj_list)
                    PwObjects.Insert(pwObjOPR.index, pwObjOPR.pw_obj);
            }
            catch (Exception ex)
            {
                // Any failure is asserted and rethrown as ApplicationException, which stops
                // PostParse.
                SYBETROTools.Assert(false, ex.ToString());
                throw new ApplicationException(ex.ToString());
            }
        }
    }
}
