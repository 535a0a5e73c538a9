/*
 * Builds and updates a rectangle primitive in PolyWorks from this object's nominal or measured
 * values. Init creates the length, width, normal, length-orientation, corner-radius and in-space
 * attributes, each bound to a getter that asks PolyWorks for that property of the primitive.
 * CreatePrimitiveInternal returns one create command with all values. UpdatePrimitiveInternal
 * first reads the primitive's current axes and width, then sets length and width in an order
 * PolyWorks will accept. It rotates the primitive at once with a transform matrix, and returns
 * commands for center and corner radius.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools;
using SYBETRO.Tools.Math;
using MsclEngine;

namespace SYBETRO.PW.PWObjects
{
    /// <summary>
    /// A PolyWorks polygon of rectangle type.
    /// </summary>
    [Serializable]
    public class PwRectangle : ReallyUpdateableFeature, IRectangle
    {
        #region Fields
        /// <summary>
        /// Length and width are required in both nominal and measured state.
        /// </summary>
        protected Dim m_Length;
        protected Dim m_Width;
        protected StringProperty m_InSpaceOrient;

        /// <summary>
        /// Normal of the rectangle (the Z axis of its frame), read as I/J/K.
        /// </summary>
        protected Dim3D m_Direction;
        /// <summary>
        /// Direction of the length side inside the plane; with the normal it fixes the rectangle's
        /// frame.
        /// </summary>
        protected Vec3DProperty m_LengthOrientation;
        /// <summary>
        /// A radius equal to double.MaxValue is treated as "none" when creating.
        /// </summary>
        protected DoubleProperty m_CornerRadius;
        #endregion Fields

        #region Methods
        public override EObject.TYPE GetPwType()
        {
            return EObject.TYPE.RECTANGLE;
        }

        /// <summary>
        /// Each property gets a getter delegate so its value can be read back from the primitive
        /// with the given nominal flag.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            m_Length = new Dim(EName.LENGTH, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
            m_Width = new Dim(EName.WIDTH, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
            m_InSpaceOrient = new StringProperty(this, "InSpaceOrientation", GetIsoCommand);
            m_Direction = new Dim3D(EName.I, EName.J, EName.K, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED); //Z
            m_LengthOrientation = new Vec3DProperty(this, "LengthOrientation", GetLenOrientCommand);
            m_CornerRadius = new DoubleProperty(this, "CornerRadius", GetCornerRadiusCommand);
            // Runs after m_InSpaceOrient is created, because the IsInner setter writes into it.
            IsInner = true; // default setting as in gui
        }

        public virtual Command GetIsoCommand(bool nominal, out MString val)
        {
            return Command.TreeviewPrimitivePolygonPropertiesIn_Space_OrientationGet(out val, GetPrimitiveName(nominal));
        }

        protected virtual Command GetCornerRadiusCommand(bool nominal, out MDbl cornerRadius)
        {
            return Command.TreeviewPrimitivePolygonPropertiesCorner_RadiusGet(out cornerRadius, GetPrimitiveName(nominal));
        }

        /// <summary>
        /// The length direction is sent before the normal, matching the order the create command
        /// takes its arguments.
        /// </summary>
        protected override Command CreatePrimitiveInternal(PrimitiveState primitiveState)
        {
            Vec3D pos = m_Position.GetPrimitive(primitiveState);
            Vec3D dir = m_Direction.GetPrimitive(primitiveState); //Z
            Vec3D lenOrientation = m_LengthOrientation.GetPrimitive(primitiveState);

            double length = m_Length.GetPrimitive(primitiveState);
            double width = m_Width.GetPrimitive(primitiveState);
            double cornerRadius = m_CornerRadius.GetPrimitive(primitiveState);

            Command command = new Command();
            // A corner radius of double.MaxValue is passed as null, so no radius is given at
            // creation.
            command.Append(Command.FeaturePrimitiveRectangleCreate(pos.x, pos.y, pos.z,
                lenOrientation.i, lenOrientation.j, lenOrientation.k,
                dir.i, dir.j, dir.k, //Z
                length, width, cornerRadius == double.MaxValue ? null : (double?) cornerRadius,
                primitiveState.ToPwString(), Name, null));
            return command;
        }

        /// <summary>
        /// Unlike creation, this runs queries and a transform against PolyWorks right away; only
        /// the size, center and radius changes go into the returned command.
        /// </summary>
        protected override Command UpdatePrimitiveInternal(PrimitiveState primitiveState)
        {
            Command command = new Command();

            Vec3D pos = m_Position.GetPrimitive(primitiveState);
            Vec3D dir = m_Direction.GetPrimitive(primitiveState); //Z
            Vec3D lenOrientation = m_LengthOrientation.GetPrimitive(primitiveState);

            double length = m_Length.GetPrimitive(primitiveState);
            double width = m_Width.GetPrimitive(primitiveState);
            double cornerRadius = m_CornerRadius.GetPrimitive(primitiveState);

            string primitiveName = GetPrimitiveName(primitiveState);
            //get length direction

            Command getCommand = new Command();
            // Reads the primitive's current normal, length direction and width in one batch; these
            // are filled only after getCommand executes.
            getCommand.Append(Command.TreeviewPrimitivePolygonPropertiesAxis_OrientationGet(out MDbl inDirI,
                out MDbl inDirJ, out MDbl inDirK, primitiveName));
            getCommand.Append(Command.TreeviewPrimitivePolygonPropertiesLength_OrientationGet(out MDbl inLenDirI,
                out MDbl inLenDirJ, out MDbl inLenDirK, primitiveName));
            getCommand.Append(Command.TreeviewPrimitivePolygonPropertiesWidthGet(out MDbl pwWidth, primitiveName));

            // Must run before the size checks below, which compare against pwWidth.
            getCommand.Execute(CommandBase.ExecutionOptions.Quiet);
            //polyworks checks the length>width, so: when setting a smaller width first and the nominal width is greater,
            // it will raise an error
            if (width.IsProper() && length.IsProper())
            {
                // Swaps the values if needed so width is the smaller one; e.g. width 50, length 20
                // gives w 20, l 50.
                double w = width < length ? width : length;
                double l = length >= width ? length : width;
                // If the current width is already at least the new length, shrink width first.
                // E.g. current width 30, new l 20, w 10: setting length 20 first would make it
                // shorter than width 30, so width 10 goes first. Otherwise, e.g. current width 5,
                // new l 50, w 40, length is raised first so the new width never exceeds it.
                if (pwWidth >= l)
                {
                    command.Append(Command.TreeviewPrimitivePolygonPropertiesWidth(w, primitiveName));
                    command.Append(Command.TreeviewPrimitivePolygonPropertiesLength(l, primitiveName));
                }
                else
                {
                    command.Append(Command.TreeviewPrimitivePolygonPropertiesLength(l, primitiveName));
                    command.Append(Command.TreeviewPrimitivePolygonPropertiesWidth(w, primitiveName));
                }
            }

            // Executes immediately, so the primitive is rotated before the returned size and
            // center commands run.
            TryTransformUsingRotationMatrix(inDirI, inDirJ, inDirK, inLenDirI, inLenDirJ, inLenDirK, dir,
                lenOrientation, primitiveName);

            // Center and corner radius are sent only when set; a radius of zero or less is
            // skipped.
            if(pos.IsProper())
            {
                command.Append(Command.TreeviewPrimitivePolygonPropertiesCenter(pos.x, pos.y, pos.z, primitiveName));
            }
            if(cornerRadius.IsProper() && cornerRadius > 0)
            {
                command.Append(Command.TreeviewPrimitivePolygonPropertiesCorner_Radius(cornerRadius, primitiveName));
            }

            return command;
        }

        /// <summary>
        /// compensates changes since PolyWorks is flipping the VCS Points which results in slightly different normal and orientation
        /// </summary>
        protected static void TryTransformUsingRotationMatrix(MDbl inDirI, MDbl inDirJ, MDbl inDirK, MDbl inLenDirI,
            MDbl inLenDirJ, MDbl inLenDirK, Vec3D dir, Vec3D lenDir, string primitiveName)
        {
            // Values read back from PolyWorks; they must hold values, as the nested Value is read
            // directly.
            Vec3D inDirection = new Vec3D(inDirI.Value.Value, inDirJ.Value.Value, inDirK.Value.Value);
            Vec3D inOrientationDirection = new Vec3D(inLenDirI.Value.Value, inLenDirJ.Value.Value, inLenDirK.Value.Value);
            //only if the normal or the length is not equal then do the rotation, because TransformUsingMatrix is slow
            if (inDirection.IsInTolerance(dir, CPolyWorksBase.EqualityToleranceIjk) &&
                inOrientationDirection.IsInTolerance(lenDir, CPolyWorksBase.EqualityToleranceIjk)) return;
            Vec3D v3 = Vec3D.Cross(inDirection, inOrientationDirection); //y
            Vec3D w3 = Vec3D.Cross(dir, lenDir); //y
            // Each frame is built from normal, length direction and their cross product.
            Mat44 inMatrix = new Mat44(inDirection, inOrientationDirection, v3);
            Mat44 transformMatrix = new Mat44(dir, lenDir, w3);
            // The inverse of the current frame times the target frame gives the rotation that
            // carries the primitive from one frame to the other.
            Mat44 m = inMatrix.GetInverted() * transformMatrix;
            // The process id in the file name keeps parallel processes from writing to the same
            // temp file.
            string filePath = Path.Combine(Mscl.PwSystemvariables.GetTempPath(),
                string.Format("sybetro_transform{0}.txt", Process.GetCurrentProcess().Id));
            m.ToPwTxt(filePath);

            // Applies the matrix from the file to this primitive only.
            Command.AlignTransform_Using_MatrixCreateFrom_FileSelected_Objets(filePath, "On",
                new List<string> {primitiveName}).Execute(CommandBase.ExecutionOptions.Quiet);
        }

        protected virtual Command GetLenOrientCommand(bool nominal, out MDbl i, out MDbl j, out MDbl k)
        {
            return Command.TreeviewPrimitivePolygonPropertiesLength_OrientationGet(out i, out j, out k, GetPrimitiveName(nominal));
        }

        /// <summary>
        /// Selects this rectangle and derives a point named MidPointName from it.
        /// </summary>
        public override Command GetMiddlePointCommand()
        {
            return TreeviewObjectSelectThisCommand().Append(Command.FeaturePrimitivePointFrom_Rectangles(MidPointName, null));
        }

        public IAttribute<Vec3D> Normal { get { return m_Direction; } }

        /// <summary>
        /// Interface <see cref="IRectangle"/>.
        /// </summary>
        public IDimension<double> Length => m_Length;

        /// <summary>
        /// Interface <see cref="IRectangle"/>.
        /// </summary>
        public IDimension<double> Width => m_Width;

        /// <summary>
        /// Interface <see cref="IRectangle"/>.
        /// </summary>
        public IProperty<Vec3D> LengthOrientation => m_LengthOrientation;

        /// <summary>
        /// Interface <see cref="IRectangle"/>.
        /// </summary>
        public IProperty<double> CornerRadius => m_CornerRadius;

        /// <summary>
        /// In space/Out space.
        /// </summary>
        public bool IsInner
        {
            // The in-space orientation is kept as a PolyWorks string and turned into a bool here.
            get { return StrToInner(m_InSpaceOrient.Nominal); }
            set { m_InSpaceOrient.Nominal = InnerToStr(value); }
        }
        #endregion Methods
    }
}
