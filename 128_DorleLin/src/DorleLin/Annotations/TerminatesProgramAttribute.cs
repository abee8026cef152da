using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// Obsolete.
  /// </summary>
  [Obsolete("Use [ContractAnnotation('=> halt')] instead")]
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class TerminatesProgramAttribute : Attribute
  {
  }
}
