/*
 * Mirrors a cross-section object in the host measurement application. The constructor binds each
 * vector or scalar property to a private getter that builds a query command by this object's Name.
 * Reading runs PreReadFromPw, which sets the nominal and measured flags, then PostReadFromPw,
 * which derives WidthDir from HeightDir and Normal. CreateInPwInternal and UpdateInPwInternal only
 * assemble commands for the caller to run. Updates go through CreateDummyAndUpdateIfPossible: it
 * executes straight away, building a temporary cross-section and copying back the zone values the
 * host computed for it.
 */
using System;
using System.Diagnostics.Contracts;
using SYBETRO.Tools;
using SYBETRO.Tools.Math;
using SYBETRO.Tools.ObjectCompare;
using SYBETRO.Tools.Properties;
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools.LoggingSystem.DLog;
using MsclEngine;
using static SYBETRO.PW.CPolyWorksBase;

namespace SYBETRO.PW.PWObjects
{
    [Serializable]
    public class PwCrossSection : PwObjectBase, ICrossSection, ICustomObjectCompare
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        public PwCrossSection()
            : base()
        {
            // Every getter below ignores its nominal flag and always queries the object by its
            // current Name, so renaming changes which host object is read.
            Centroid = new Vec3DProperty(this, "Centroid", GetCenterPointCmd);

            Normal = new Vec3DProperty(this, "normal", GetNormalCmd);
            HeightDir = new Vec3DProperty(this, "HeightDirection", GetHeightDirectionCmd);
            // WidthDir has no query command; it starts as UNDEFINED and gets values only in
            // PostReadFromPw.
            WidthDir = new Vec3DProperty(Vec3D.UNDEFINED, Vec3D.UNDEFINED);
            Width = new DoubleProperty(this, "Width", GetWidthCmd);
            Height = new DoubleProperty(this, "Height", GetHeightCmd);
        }

        private Command GetNormalCmd(bool nominal, out MDbl i, out MDbl j, out MDbl k)
        {
            return Command.TreeviewCross_SectionPropertiesPlaneNormalGet(out i, out j, out k, Name);
        }

        private Command GetHeightDirectionCmd(bool nominal, out MDbl i, out MDbl j, out MDbl k)
        {
            return Command.TreeviewCross_SectionPropertiesMeasurement_ZoneHeight_VectorGet(out i, out j, out k, Name);
        }

        private Command GetWidthCmd(bool nominal, out MDbl val)
        {
            return Command.TreeviewCross_SectionPropertiesMeasurement_ZoneWidthGet(out val, Name);
        }

        private Command GetHeightCmd(bool nominal, out MDbl val)
        {
            return Command.TreeviewCross_SectionPropertiesMeasurement_ZoneHeightGet(out val, Name);
        }

        private Command GetCenterPointCmd(bool nominal, out MDbl x, out MDbl y, out MDbl z)
        {
            return Command.TreeviewCross_SectionPropertiesMeasurement_ZoneCenter_PointGet(out x, out y, out z, Name);
        }

        /// <summary>
        /// The plane origin is not kept as a property; it is queried only to compare this object
        /// with its dummy in CreateDummyAndUpdateIfPossible.
        /// </summary>
        private Command GetOriginCmd(bool nominal, out MDbl x, out MDbl y, out MDbl z)
        {
            return Command.TreeviewCross_SectionPropertiesPlaneOriginGet(out x, out y, out z, Name);
        }

        public override EObject.TYPE GetPwType()
        {
            return EObject.TYPE.CROSS_SECTION;
        }

        public override bool HasNominal { get; protected set; }
        public override bool HasMeasured { get; protected set; }

        public override Positioning GetNominalYPositioning()
        {
            // The vertical position is taken from the nominal centroid's y coordinate.
            return GetPositioning(Centroid.Nominal.y);
        }

        public IAttribute<Vec3D> Centroid { get; private set; }

        public IAttribute<Vec3D> Normal { get; }

        public IAttribute<Vec3D> HeightDir { get; }
        public IAttribute<Vec3D> WidthDir { get; }

        public IAttribute<double> Width { get; }
        public IAttribute<double> Height { get; }

        #region Compare
        public ObjectComparerResult Compare(object to, ObjectCompareOptions options)
        {
            // Runs the dummy round trip first, so the nominal centroid, height, width and height
            // direction may be refreshed from the host before public properties are compared; the
            // appended zone-center command is discarded, not executed.
            CreateDummyAndUpdateIfPossible(new Command());
            return ObjectComparer.PublicInstancePropertiesEqual(this, to, options);
        }
        #endregion

        protected override bool PreReadFromPw(IStorage storage = null)
        {
            if (!base.PreReadFromPw(storage))
            {
                return false;
            }

            // The query is executed here, at once, rather than returned, because HasMeasured must
            // be known before the rest of the read.
            CommandBase cmd = new Command();

            cmd.Append(Command.TreeviewObjectPropertiesMeasuredGet(out MString value, Name));

            cmd.Execute();

            HasNominal = true;
            // A null reply or any text other than "on" in any letter case gives false; "ON" gives
            // true.
            HasMeasured = (value.Value != null) && (value.Value.Equals("on", StringComparison.OrdinalIgnoreCase));

            return true;
        }

        protected override void PostReadFromPw()
        {
            base.PostReadFromPw();

            // WidthDir is the cross product of HeightDir and Normal in that order, so swapping
            // them flips its sign; for HeightDir (0,0,1) and Normal (1,0,0) it is (0,1,0).
            WidthDir.Nominal = Vec3D.Cross(HeightDir.Nominal, Normal.Nominal);
            // The measured width direction is a copy of the nominal one, not derived from measured
            // vectors.
            WidthDir.Measured = WidthDir.Nominal;
        }

        protected override Command CreateInPwInternal()
        {
            Command cmd = new Command();

            //
            // Create CrossSection object
            //
            cmd.Append(CreateCrossSection(Name));

            // The measurement method is passed by its enum name, "EXTRACT", and must be set before
            // the nominal extraction appended next.
            cmd.Append(Command.TreeviewCross_SectionPropertiesMeasurement_Method(Enum.GetName(typeof(EMeasureMethod), EMeasureMethod.EXTRACT), Name));

            cmd.Append(Command.MeasureExtractNominal(new[] { Name }));
            return cmd;
        }

        private Command CreateCrossSection(string name)
        {
            Command cmd = new Command();
            // The full form is used only when height and width are both nonzero and the height
            // direction is not zero; the centroid then serves both as plane origin and zone
            // center. Otherwise the zone arguments are null and the host picks the zone.
            if ((Height.Nominal != 0) && (Width.Nominal != 0) && !HeightDir.Nominal.IsZero())
            {
                cmd.Append(Command.MeasureCross_SectionCreate(Centroid.Nominal.x, Centroid.Nominal.y, Centroid.Nominal.z,
                    Normal.Nominal.i, Normal.Nominal.j, Normal.Nominal.k, name,
                    Centroid.Nominal.x, Centroid.Nominal.y, Centroid.Nominal.z,
                    HeightDir.Nominal.i, HeightDir.Nominal.j, HeightDir.Nominal.k,
                    Height.Nominal, Width.Nominal));
            }
            else
            {
                cmd.Append(Command.MeasureCross_SectionCreate(Centroid.Nominal.x, Centroid.Nominal.y, Centroid.Nominal.z,
                    Normal.Nominal.i, Normal.Nominal.j, Normal.Nominal.k, name, null, null, null, null, null, null, null, null));
            }
            return cmd;
        }

        protected override Command UpdateInPwInternal()
        {
            Command cmd = new Command();
            // Changing Normal is not supported by PolyWorks.
            // And should be Error, but when hi-level Feature's Normal was changed
            // it will be reported ONLY setting MeasurementAbort causing troubles.

            Vec3D newNormal = GetVec3DFromCommand(GetNormalCmd);
            // The host cannot change a cross-section's normal, so the normal is never written; a
            // differing normal is only logged, and the zone values below are still appended.
            if (Normal.Nominal.IsInTolerance(newNormal, EqualityToleranceIjk))
            {
                if (!CreateDummyAndUpdateIfPossible(cmd))
                    Log.Error(string.Format(Resources.WrnChangedCrossSection, Name), "UpdateInPwInternal");
            }
            else
            {
                Log.Error(string.Format(Resources.ErrChangedCrossSectionNormal, Name, newNormal.ToSafeStr("0.00000", " "), Normal.Nominal.ToSafeStr("0.00000", " ")), "UpdateInPwInternal");
            }

            // Same condition as in CreateCrossSection, so a zone is written only when all three
            // zone values are usable.
            if ((Height.Nominal != 0) && (Width.Nominal != 0) && !HeightDir.Nominal.IsZero())
            {
                cmd.Append(Command.TreeviewCross_SectionPropertiesMeasurement_ZoneHeight_Vector(HeightDir.Nominal.i, HeightDir.Nominal.j, HeightDir.Nominal.k,
                    Name));
                cmd.Append(Command.TreeviewCross_SectionPropertiesMeasurement_ZoneHeight(Height.Nominal, Name));
                cmd.Append(Command.TreeviewCross_SectionPropertiesMeasurement_ZoneWidth(Width.Nominal, Name));
            }
            return cmd;
        }

        /// <summary>
        /// Creates and reads back a temporary cross-section named from Name plus "_Dummy", made
        /// unique, built from this object's nominal values. If its plane origin matches this
        /// object's within EqualityToleranceIjk, the zone-center command is appended to updateCmd
        /// and the dummy's centroid, height, width and height direction are copied here, returning
        /// true. An origin mismatch, a failed read or any exception gives false. The caller must
        /// execute updateCmd itself.
        /// </summary>
        public bool CreateDummyAndUpdateIfPossible(Command updateCmd)
        {
            //064319 - Attempting to change the normal or height of a cross-section does nothing.
            //         No error message is returned. The normal of the measured data is ignored.
            //         Tried: command "FEATURE PRIMITIVE EDIT id..." as well as "MEASURE CREATE id..."
            //         Used to work in PolyWorks 9.
            // Create dummy/temporary CrossSection
            string dummyCsName = Name + "_Dummy";
            dummyCsName = MsclTools.GetUniqueObjectName(dummyCsName);
            CreateCrossSection(dummyCsName).Execute();
            try
            {
                var csDummy = new PwCrossSection() { Name = dummyCsName };
                // The dummy must be initialised with this object's StorageBox before ReadFromPw
                // can fill it.
                csDummy.TryToInitObject(StorageBox);
                if (csDummy.ReadFromPw())
                {
                    var originalOrigin = GetVec3DFromCommand(GetOriginCmd);
                    var newOrigin = GetVec3DFromCommand(csDummy.GetOriginCmd);

                    if (originalOrigin.IsInTolerance(newOrigin, EqualityToleranceIjk))
                    {
                        updateCmd.Append(Command.TreeviewCross_SectionPropertiesMeasurement_ZoneCenter_Point(csDummy.Centroid.Nominal.x, csDummy.Centroid.Nominal.y,
                            csDummy.Centroid.Nominal.z, Name));
                        Centroid.Nominal = csDummy.Centroid.Nominal;
                        Height.Nominal = csDummy.Height.Nominal;
                        Width.Nominal = csDummy.Width.Nominal;
                        HeightDir.Nominal = csDummy.HeightDir.Nominal;
                        return true;
                    }
                    return false;
                }
                throw new Exception("Unable to read the dummy CSS '" + dummyCsName + "' from PW!");
            }
            catch (Exception e)
            {
                Log.Error("Unexpected Error while updating Cross-Section '" + Name + "'. Exception: " + e.Message, e, "CreateDummyAndUpdateIfPossible");
                return false;
            }
            finally
            {
                // Deletion sits in finally so the dummy is removed from the host after success,
                // mismatch or exception alike.
                Command.EditObjectDelete(dummyCsName).Execute();
            }
        }

        #region GetMeasurementMethodCmd
        protected override Command GetMeasurementMethodCmd(EMeasureMethod method)
        {
            //064319
            return null;
        }
        #endregion
    }
}
