/*
 * Base for PW features. It resolves and caches the names of a feature's nominal and measured
 * primitives, checks which of them exist, and builds the commands that create or rebuild them
 * through the subclass's CreatePrimitiveInternal. Creation and update both decide per primitive
 * state; measured primitives also depend on sub-objects, a creation command and the measured
 * position. After all objects are created it can switch on thin-material probing, and it also
 * reads dependency sub-objects, groups features and sets measurement methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYBETRO.PW.CustomProperties;
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools;
using SYBETRO.Tools.ObjectCompare;

namespace SYBETRO.PW.PWObjects
{
    /// <summary>
    /// Objects created in pw that are not a transformation or an alignment have a feature type. 
    /// A feature type implements IFeatureObject.
    /// </summary>
    [Serializable]
    public abstract class PwFeature : PwObjectBase, IPwFeature
	{
	    /// <summary>
	    /// Cached PW primitive names; null means not yet resolved, and the Name setter clears both.
	    /// </summary>
	    private string _nomName;
	    private string _measName;
        protected Dim3D m_Position;
	    private string _dependencyType;

	    [ObjectCompareIgnored]
        public MsclEngine.Command CreationCommand { get; set; }

        public override bool HasNominal { get; protected set; }
	    public override bool HasMeasured { get; protected set; }

	    public string Name
	    {
	        get { return base.Name; }
	        set
	        {
                base.Name = value;
                _measName = null;
                _nomName = null;
	        }
	    }

        protected abstract MsclEngine.Command CreatePrimitiveInternal(PrimitiveState primitiveState);

        /// <summary>
        /// Only Nominal and Measured are accepted; any other state throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string GetPrimitiveName(PrimitiveState primitiveState)
	    {
	        switch (primitiveState)
	        {
                case PrimitiveState.Nominal:
	                return GetNomName();

                case PrimitiveState.Measured:
	                return GetMeasName();

	            default:
	                throw new ArgumentOutOfRangeException("primitiveState", primitiveState, null);
	        }
	    }

	    private string GetNomName()
	    {
	        if (_nomName != null)
	        {
	            return _nomName;
	        }

            MsclEngine.MStringList strList;
	        // Clears the selection, selects the nominal primitive of the feature called Name, then
	        // reads the selected names, all in one blocking command.
	        if (MsclEngine.Command.TreeviewObjectSelectNone()
	                .Append(MsclEngine.Command.TreeviewPrimitiveSelectFrom_Selected_FeaturesNominal(
                        new List<string>(){Name}))
	                .Append(MsclEngine.Command.TreeviewPrimitiveNameSelectedGet(out strList))
	                .Execute(MsclEngine.Command.ExecutionOptions.WaitForPwAndCommandFinished)
                && strList.IsValueProper())
	        {
	            // Only the first returned name is cached; if the query fails, the fallback below
	            // is returned without caching, so the next call queries PW again.
	            _nomName = strList.Value[0];
	            return _nomName;
	        }
	        
            // Fallback: the feature name with the nominal extension appended.
            return Name + CPolyWorksBase.nomExtPW;
	    }

	    private string GetMeasName()
	    {
	        if (_measName != null)
	        {
	            return _measName;
	        }

	        MsclEngine.MStringList strList;
	        // Same query as for the nominal name, but it selects the measured primitive and falls
	        // back to the measured extension.
	        if (MsclEngine.Command.TreeviewObjectSelectNone()
	                .Append(MsclEngine.Command.TreeviewPrimitiveSelectFrom_Selected_FeaturesMeasured(
                        new List<string>(){Name}))
	                .Append(MsclEngine.Command.TreeviewPrimitiveNameSelectedGet(out strList))
	                .Execute(MsclEngine.Command.ExecutionOptions.WaitForPwAndCommandFinished)
                && strList.IsValueProper())
	        {
	            _measName = strList.Value[0];
	            return _measName;
	        }
	       
            return Name + CPolyWorksBase.measExtPW;
	    }

        protected string GetPrimitiveName(bool nominal)
	    {
	        return nominal ? GetNomName() : GetMeasName();
	    }

	    internal PwFeature()
		{
		}

        protected string DependencyType
	    {
	        get { return _dependencyType; }
	        private set
	        {
	            _dependencyType = value;
	            // Comparison is enabled only when the dependency type is exactly No Description,
	            // ignoring case; null, empty or any other type disables it.
	            CanBeCompared = !String.IsNullOrEmpty(_dependencyType)
	                && _dependencyType.Equals("No Description", StringComparison.InvariantCultureIgnoreCase);
	        }
	    }

	    public override void ReadSubObjects()
	    {
	        // The list is reset before reading, so if the query yields no proper list, the feature
	        // ends up with no sub-objects and an unchanged dependency type.
	        SubObjects = new List<SubObject>();
            MsclEngine.Command cmd = new MsclEngine.Command();

            MsclEngine.MStringList subObjects;
	        cmd.Append(MsclEngine.Command.TreeviewFeaturePropertiesDependencySource_ObjectsGet(out subObjects, Name))
	            .Execute(MsclEngine.Command.ExecutionOptions.WaitForPwAndCommandFinished);

            if (subObjects.IsValueProper())
	        {
	            foreach (var so in subObjects.Value) RegisterSubObject(so);

                MsclEngine.MString dependencyType;
	            cmd.Append(MsclEngine.Command.TreeviewFeaturePropertiesDependencyTypeGet(out dependencyType, Name))
                    .Execute(MsclEngine.Command.ExecutionOptions.WaitForPwAndCommandFinished);
                DependencyType = dependencyType.Value;
	        }
	    }

	    protected override bool PreReadFromPw(IStorage storage = null)
	    {
            if (!base.PreReadFromPw(storage))
            {
                return false;
            }

	        // The existence flags are refreshed only after the base pre-read succeeds; if the base
	        // fails, this returns false without querying PW.
	        CheckNominalAndMeasuredComponents();
	        return true;
	    }

	    protected void CheckNominalAndMeasuredComponents()
	    {
	        MsclEngine.Command cmd = new MsclEngine.Command();

	        MsclEngine.MInt nominalExist;
	        // Both existence checks go into one command run by a single blocking execution; a
	        // result of 1 means the name exists.
	        cmd.Append(MsclEngine.Command.TreeviewNameExist(GetNomName(), out nominalExist));

	        MsclEngine.MInt measuredExist;
	        cmd.Append(MsclEngine.Command.TreeviewNameExist(GetMeasName(), out measuredExist));

	        cmd.Execute(MsclEngine.Command.ExecutionOptions.WaitForPwAndCommandFinished);

	        HasNominal = nominalExist.Value == 1;
	        HasMeasured = measuredExist.Value == 1;
	    }

	    protected override MsclEngine.Command CreateInPwInternal()
	    {
	        var result = new MsclEngine.Command();

	        // The nominal primitive is created only if allowed, but orientation is adjusted
	        // regardless.
	        if (CanBeCreated(PrimitiveState.Nominal))
	        {
	            result.Append(CreatePrimitiveInternal(PrimitiveState.Nominal));
	        }

            result.Append(AdjustInSpaceOrientation(false));

	        // Features with sub-objects get no measure method here.
	        if (SubObjects.Count == 0)
	        {
	            result.Append(SetMeasureMethodCmd());
	        }

	        // The measured primitive is imported only when global import is on, creation is
	        // allowed, the measured X is not negative infinity, no creation command is set and
	        // there are no sub-objects.
	        if (CPolyWorksBase.ImportMeasured && CanBeCreated(PrimitiveState.Measured)
                && !double.IsNegativeInfinity(Position.Measured.x) && CreationCommand == null && SubObjects.Count == 0)
	        {
	            result.Append(CreatePrimitiveInternal(PrimitiveState.Measured));
	        }

	        return result;
	    }

        public override void AfterAllObjectsCreated(IStorage storage)
	    {
	        base.AfterAllObjectsCreated(storage);

	        // Thin-material settings apply only under the CNC probe measure method, and never to
	        // the six excluded types below.
	        if (CPWCreate.MeasureMethod != EMeasureMethod.CNC_PROBE)
	        {
	            return;
	        }

            if (GetPwType() != EObject.TYPE.PLANE
                && GetPwType() != EObject.TYPE.CYLINDER
                && GetPwType() != EObject.TYPE.CONE
                && GetPwType() != EObject.TYPE.DISTANCE
                && GetPwType() != EObject.TYPE.ANGLE
                && GetPwType() != EObject.TYPE.SPHERE)
            {
                // Example: a material thickness of -1.5 turns thin material on and sets 1.5,
                // because the absolute value is sent; a thickness of 0 leaves the feature
                // untouched.
                var materialThickness = GetCPVal(ObjectCustomProperties.MaterialThickness).AsDouble();
                if (!materialThickness.Equals(0d))
                {
                    var cmd = new MsclEngine.Command();
                    cmd.Append(MsclEngine.ICMD.TREEVIEW.FEATURE.PROPERTIES.PROBE.THIN_MATERIAL.Create("On", new[] { Name }));
                    cmd.Append(MsclEngine.ICMD.TREEVIEW.FEATURE.PROPERTIES.PROBE.THIN_MATERIAL.MATERIAL_THICKNESS.Create(Math.Abs(materialThickness), new[] { Name }));
                    // Unlike the other builders here, this command is executed at once rather than
                    // returned.
                    cmd.Execute(MsclEngine.Command.ExecutionOptions.WaitForPwAndCommandFinished);
                }
	        }
	    }

	    protected override MsclEngine.Command UpdateInPwInternal()
	    {
	        var result = new MsclEngine.Command();

            // Deletes the nominal primitive when there is no creation command, otherwise the
            // feature by Name, before rebuilding.
            result.Append(MsclEngine.Command.EditObjectDelete(CreationCommand == null ? GetNomName() : Name));

	        if (CanBeCreated(PrimitiveState.Nominal))
	        {
	            result.Append(CreatePrimitiveInternal(PrimitiveState.Nominal));
	        }

            result.Append(AdjustInSpaceOrientation(false));
            
            // The measured primitive is rebuilt only when a creation command is set, the opposite
            // of the creation path's condition, and only with no sub-objects and a measured X that
            // is not negative infinity.
            if (CanBeCreated(PrimitiveState.Measured)
                && !double.IsNegativeInfinity(this.Position.Measured.x) && CreationCommand != null && SubObjects.Count == 0)
	        {
	            result.Append(CreatePrimitiveInternal(PrimitiveState.Measured));
	        }

	        return result;
	    }

        public virtual IDimension3D Position { get { return m_Position; } }

        public override Positioning GetNominalYPositioning()
        {
            // Starts from the positioning of the nominal Y and ORs in the sub-objects' positioning
            // when there are any.
            var result = GetPositioning(Position.Y.Nominal);
            if (SubObjects.Count > 0)
            {
                result |= GetNominalYPositioningFromSubObjects();
            }
            return result;
        }

        protected override void CreateObjectGroup(IEnumerable<string> objectNames, IStorage storage, string groupName = null)
	    {
	        MsclEngine.Command cmd = new MsclEngine.Command();

            // Keeps only names whose stored object has a feature type; the filter is lazy and runs
            // when the group command is built.
            objectNames = objectNames.Where(s => storage.GetObject(s).GetPwType().IsFeature());

	        cmd.Append(
	            MsclEngine.Command.TreeviewFeatureGroup(groupName ?? "MeasGroup", objectNames));

	        cmd.Execute(MsclEngine.Command.ExecutionOptions.WaitForPwAndCommandFinished);
	    }

        protected override MsclEngine.Command GetMeasurementMethodCmd(EMeasureMethod method)
        {
            // Sets the method, by its PW name, on this feature alone.
            return MsclEngine.Command.TreeviewFeaturePropertiesMeasurement_Method(method.ToPwName(), new[] { Name });
        }
    }
}
