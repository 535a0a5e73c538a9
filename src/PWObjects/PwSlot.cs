/*
 * Turns the rectangle primitive logic into a slot primitive by swapping in the slot commands for
 * creation, in-space orientation, length orientation, middle point and property updates. Slots
 * have no corner radius, so its getter returns nothing and neither creation nor update sends one.
 * Updates follow the same path as the rectangle: read the current axes and width, set length and
 * width in an order that keeps length at least width, rotate at once via the shared matrix
 * transform, then set the center.
 */
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools.Math;
using MsclEngine;
using System;
using SYBETRO.Tools;

namespace SYBETRO.PW.PWObjects
{
    /// <summary>
    /// A Pw Slot.
    /// </summary>
    [Serializable]
    public class PwSlot : PwRectangle, ISlot
    {
        #region Methods
        public override EObject.TYPE GetPwType()
        {
            return EObject.TYPE.SLOT;
        }

        public override Command GetIsoCommand(bool nominal, out MString val)
        {
            return Command.TreeviewPrimitiveSlotPropertiesIn_Space_OrientationGet(out val, GetPrimitiveName(nominal));
        }

        protected override Command GetCornerRadiusCommand(bool nominal, out MDbl cornerRadius)
        {
            // No query command is built, so the corner-radius property has no PolyWorks source for
            // slots.
            cornerRadius = null; //no corner radius on slot's
            return null;
        }

        protected override Command CreatePrimitiveInternal(PrimitiveState primitiveState)
        {
            Vec3D pos = m_Position.GetPrimitive(primitiveState);
            Vec3D dir = m_Direction.GetPrimitive(primitiveState); //Z
            Vec3D lenOrientation = m_LengthOrientation.GetPrimitive(primitiveState);

            double length = m_Length.GetPrimitive(primitiveState);
            double width = m_Width.GetPrimitive(primitiveState);

            Command command = new Command();
            // Same argument order as the rectangle create, without a corner radius.
            command.Append(Command.FeaturePrimitiveSlotCreate(pos.x, pos.y, pos.z,
                         lenOrientation.i, lenOrientation.j, lenOrientation.k,
                         dir.i, dir.j, dir.k, //Z
                         length, width,
                         primitiveState.ToPwString(), Name, null));
            return command;
        }

        protected override Command UpdatePrimitiveInternal(PrimitiveState primitiveState)
        {
            Command command = new Command();

            Vec3D pos = m_Position.GetPrimitive(primitiveState);
            Vec3D dir = m_Direction.GetPrimitive(primitiveState); //Z
            Vec3D lenOrientation = m_LengthOrientation.GetPrimitive(primitiveState);

            double length = m_Length.GetPrimitive(primitiveState);
            double width = m_Width.GetPrimitive(primitiveState);

            string primitiveName = GetPrimitiveName(primitiveState);
            //get length direction

            Command getCommand = new Command();
            getCommand.Append(Command.TreeviewPrimitiveSlotPropertiesAxis_OrientationGet(out MDbl inDirI, out MDbl inDirJ,
                out MDbl inDirK, primitiveName));
            getCommand.Append(Command.TreeviewPrimitiveSlotPropertiesLength_OrientationGet(out MDbl inLenDirI,
                out MDbl inLenDirJ, out MDbl inLenDirK, primitiveName));
            getCommand.Append(Command.TreeviewPrimitiveSlotPropertiesWidthGet(out MDbl pwWidth, primitiveName));

            // Executed right away so pwWidth and the current axes are known before choosing the
            // order below.
            getCommand.Execute(CommandBase.ExecutionOptions.Quiet);
            //polyworks checks the length>width, so: when setting a smaller width first and the nominal width is greater,
            // it will raise an error
            if (width.IsProper() && length.IsProper())
            {
                // Same rule as the rectangle: w is the smaller and l the larger value, and width
                // is set first only when the current width is at least the new length, so length
                // never drops below width.
                double w = width < length ? width : length;
                double l = length >= width ? length : width;
                if (pwWidth >= l)
                {
                    command.Append(Command.TreeviewPrimitiveSlotPropertiesWidth(w, primitiveName));
                    command.Append(Command.TreeviewPrimitiveSlotPropertiesLength(l, primitiveName));
                }
                else
                {
                    command.Append(Command.TreeviewPrimitiveSlotPropertiesLength(l, primitiveName));
                    command.Append(Command.TreeviewPrimitiveSlotPropertiesWidth(w, primitiveName));
                }
            }

            // Uses the inherited transform, which runs at once before the returned commands.
            TryTransformUsingRotationMatrix(inDirI, inDirJ, inDirK, inLenDirI, inLenDirJ, inLenDirK, dir,
                lenOrientation, primitiveName);
            if (pos.IsProper())
            {
                command.Append(Command.TreeviewPrimitiveSlotPropertiesCenter(pos.x, pos.y, pos.z, primitiveName));
            }

            return command;
        }

        protected override Command GetLenOrientCommand(bool nominal, out MDbl i, out MDbl j, out MDbl k)
        {
            return Command.TreeviewPrimitiveSlotPropertiesLength_OrientationGet(out i, out j, out k, GetPrimitiveName(nominal));
        }
        /// <summary>
        /// Selects this slot and derives a point named MidPointName from it.
        /// </summary>
        public override Command GetMiddlePointCommand()
        {
            return TreeviewObjectSelectThisCommand().Append(Command.FeaturePrimitivePointFrom_Slots(MidPointName, null));
        }

        #endregion Methods
    }
}
