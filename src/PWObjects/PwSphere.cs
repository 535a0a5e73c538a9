/*
 * Models a sphere feature with a diameter dimension and an inner/outer orientation property, both
 * built in Init after the base setup. The diameter reads both nominal and measured values. The
 * orientation is read through GetIsoCommand for the nominal or measured primitive.
 * CreatePrimitiveInternal emits a sphere at the position for the given state, with the radius
 * derived from the diameter.
 */
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools.Math;
using MsclEngine;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace SYBETRO.PW.PWObjects
{
  [Serializable]
  public class PwSphere : PwDistance3dFeature, ISphere
  {
    protected Dim m_Diameter;

    /// <summary>
    /// Внутренняя или внешняя
    /// </summary>
    protected StringProperty InSpaceOrient;

    public PwSphere()
    {
    }
    public override EObject.TYPE GetPwType() => EObject.TYPE.SPHERE;

    protected override void Init()
    {
      base.Init();
      // Requests both nominal and measured diameter readings.
      m_Diameter = new Dim(EName.DIAMETER, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
      m_Diameter.EventDimensionChanged += OnDiameterChanged;
      InSpaceOrient = new StringProperty(this, "InSpaceOrientation",  GetIsoCommand);

      // Sets the nominal orientation string through InnerToStr, so a new sphere defaults to outer.
      IsInner = false;

    }

    private void OnDiameterChanged(DimensionChangedEventArgs<double> e)
    {

    }

    public Command GetIsoCommand(bool nominal, out MString val)
    {
      return Command.TreeviewPrimitiveSpherePropertiesIn_Space_OrientationGet(out val, GetPrimitiveName(nominal));
    }

    protected override Command CreatePrimitiveInternal(PrimitiveState primitiveState)
    {
      Command res = new Command();

      // Radius is half the diameter for the same state, e.g. diameter 25.0 gives radius 12.5.
      res.Append(Command.FeaturePrimitiveSphereCreate(Position.GetPrimitive(primitiveState).x, Position.GetPrimitive(primitiveState).y, Position.GetPrimitive(primitiveState).z, Diameter.GetPrimitive(primitiveState) / 2.0,
        primitiveState.ToPwString(), Name, null));

      return res;
    }

    public bool IsInner
    {
      get
      {
        return StrToInner(InSpaceOrient.Nominal);
      }
      set
      {
        InSpaceOrient.Nominal = InnerToStr(value);
      }
    }

    public override Command GetMiddlePointCommand()
    {
      return TreeviewObjectSelectThisCommand().Append(Command.FeaturePrimitivePointFrom_Spheres(MidPointName, null));
    }

    public IDimension<double> Diameter
    {
      get
      {
        return m_Diameter;
      }
    }
  }
}
