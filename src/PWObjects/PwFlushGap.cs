using System;
using SYBETRO.Tools.Math;
using SYBETRO.PW.PWObjects.Attributes;
using MsclEngine;

namespace SYBETRO.PW.PWObjects
{
    /// <summary>
    /// A flush-and-gap gauge. Flush, Gap and the radii are dimensions read like any other; position
    /// and directions are plain values read after them, and the gauge is created with the
    /// flush-and-gap settings of CPolyWorksBase.
    /// </summary>
    [Serializable]
    public class PwFlushGap : PwObjectBase, IFlushGap
    {
        public PwFlushGap()
            : base()
        {
            Flush = new Dim(EName.FLUSH, this);
            Gap = new Dim(EName.GAP, this);
            RadiusA = new Dim(EName.RAD_A, this);
            RadiusB = new Dim(EName.RAD_B, this);
            FlushGapType = new StringProperty(this, "Type", GetTypeCmd);
            CrossSectionName = new StringProperty(this, "CrossSection", GetCrossSectionCmd);
            Width = new DoubleProperty(this, "Width", GetWidthCmd);
            Height = new DoubleProperty(this, "Height", GetHeightCmd);
        }

        /// <summary>
        /// The nominal flag is ignored here and in the other getters below, as for a cross-section.
        /// </summary>
        private Command GetTypeCmd(bool nominal, out MString val)
        {
            return Command.TreeviewGaugeFlush_And_GapPropertiesTypeGet(out val, Name);
        }

        private Command GetCrossSectionCmd(bool nominal, out MString val)
        {
            return Command.TreeviewGaugeFlush_And_GapPropertiesCross_SectionGet(out val, Name);
        }

        private Command GetWidthCmd(bool nominal, out MDbl val)
        {
            return Command.TreeviewGaugeFlush_And_GapPropertiesWidthGet(out val, Name);
        }

        private Command GetHeightCmd(bool nominal, out MDbl val)
        {
            return Command.TreeviewGaugeFlush_And_GapPropertiesHeightGet(out val, Name);
        }

        private Command GetPositionCmd(bool nominal, out MDbl x, out MDbl y, out MDbl z)
        {
            return Command.TreeviewGaugeFlush_And_GapPropertiesPositionGet(out x, out y, out z, Name);
        }

        private Command GetNormalCmd(bool nominal, out MDbl i, out MDbl j, out MDbl k)
        {
            return Command.TreeviewGaugeFlush_And_GapPropertiesNormalGet(out i, out j, out k, Name);
        }

        private Command GetHeightDirectionCmd(bool nominal, out MDbl i, out MDbl j, out MDbl k)
        {
            return Command.TreeviewGaugeFlush_And_GapPropertiesHeight_VectorGet(out i, out j, out k, Name);
        }

        public override EObject.TYPE GetPwType()
        {
            return EObject.TYPE.FLUSH_GAP;
        }

        public override bool HasNominal { get; protected set; }
        public override bool HasMeasured { get; protected set; }

        public override Positioning GetNominalYPositioning()
        {
            return GetPositioning(Position.Nominal.y);
        }

        public IDimension<double> Flush { get; }
        public IDimension<double> Gap { get; }
        public IDimension<double> RadiusA { get; }
        public IDimension<double> RadiusB { get; }
        public IProperty<string> FlushGapType { get; }
        public IAttribute<double> Width { get; }
        public IAttribute<double> Height { get; }
        public SimpleDimension<Vec3D> Position { get; } = new SimpleDimension<Vec3D>();
        public SimpleDimension<Vec3D> HeightDir { get; } = new SimpleDimension<Vec3D>();
        public SimpleDimension<Vec3D> WidthDir { get; } = new SimpleDimension<Vec3D>();
        public SimpleDimension<Vec3D> Normal { get; } = new SimpleDimension<Vec3D>();
        public IProperty<string> CrossSectionName { get; }

        /// <summary>
        /// As for a cross-section, the gauge always has a nominal and is measured when the host
        /// says "on".
        /// </summary>
        protected override bool PreReadFromPw(IStorage storage = null)
        {
            if (!base.PreReadFromPw(storage))
            {
                return false;
            }

            var cmd = new Command();
            cmd.Append(Command.TreeviewObjectPropertiesMeasuredGet(out MString value, Name));
            cmd.Execute();

            HasNominal = true;
            HasMeasured = (value.Value != null) && (value.Value.Equals("on", StringComparison.OrdinalIgnoreCase));

            return true;
        }

        /// <summary>
        /// WidthDir has no getter command; it is HeightDir × Normal, as for a cross-section.
        /// </summary>
        protected override void PostReadFromPw()
        {
            base.PostReadFromPw();

            Position.Nominal = GetVec3DFromCommand(GetPositionCmd);
            Normal.Nominal = GetVec3DFromCommand(GetNormalCmd);
            HeightDir.Nominal = GetVec3DFromCommand(GetHeightDirectionCmd);
            WidthDir.Nominal = Vec3D.Cross(HeightDir.Nominal, Normal.Nominal);
        }

        /// <summary>
        /// The gauge is created at its position with its normal and height direction, then its
        /// nominal is extracted, as for a cross-section.
        /// </summary>
        protected override Command CreateInPwInternal()
        {
            var cmd = new Command();
            cmd.Append(Command.MeasureGaugeFlush_And_GapCreate(Position.Nominal.x, Position.Nominal.y, Position.Nominal.z,
                Normal.Nominal.i, Normal.Nominal.j, Normal.Nominal.k, Name,
                HeightDir.Nominal.i, HeightDir.Nominal.j, HeightDir.Nominal.k,
                CPolyWorksBase.FGHeight, CPolyWorksBase.FGWidth,
                CPolyWorksBase.UseFGAngle ? "On" : "Off", CPolyWorksBase.FGAngle,
                CPolyWorksBase.FGTrs3DDev, CPolyWorksBase.FGTrsMaxStdDev,
                CPolyWorksBase.FGTrsCsMax, CPolyWorksBase.FGTrsCsMin, CPolyWorksBase.FGBestFitDist));
            cmd.Append(Command.MeasureExtractNominal(new[] { Name }));
            return cmd;
        }

        /// <summary>
        /// The definition is only given at creation, so the gauge is deleted and created again.
        /// </summary>
        protected override Command UpdateInPwInternal()
        {
            var cmd = new Command();
            cmd.Append(Command.EditObjectDelete(Name));
            cmd.Append(CreateInPwInternal());
            return cmd;
        }

        /// <summary>
        /// Returns null: the gauge is measured by extraction when it is created.
        /// </summary>
        protected override Command GetMeasurementMethodCmd(EMeasureMethod method)
        {
            return null;
        }
    }
}
