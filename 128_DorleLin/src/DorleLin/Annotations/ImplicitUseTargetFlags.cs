using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// To what a UsedImplicitly mark applies.
  /// </summary>
  [Flags]
  public enum ImplicitUseTargetFlags
  {
    Default = 0
  }
}
