using System;

namespace SYBETRO.PW.PWObjects
{
  /// <summary>
  /// Hemmed-edge comparison point. It is read, created and updated as a trim point; only its type
  /// differs.
  /// </summary>
  [Serializable]
  public class PwHemmedEdge : PwTrimPoint, IHemmedEdge
  {
    public override EObject.TYPE GetPwType() => EObject.TYPE.HEMMED_EDGE;
  }
}
