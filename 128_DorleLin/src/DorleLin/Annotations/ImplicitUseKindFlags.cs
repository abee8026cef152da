using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// How a symbol marked UsedImplicitly is used.
  /// </summary>
  [Flags]
  public enum ImplicitUseKindFlags
  {
    Default = 0
  }
}
