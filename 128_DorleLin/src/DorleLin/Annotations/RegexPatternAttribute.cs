using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// Used to designate a regular expression pattern
  /// </summary>
  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property)]
  public sealed class RegexPatternAttribute : Attribute { }
}
