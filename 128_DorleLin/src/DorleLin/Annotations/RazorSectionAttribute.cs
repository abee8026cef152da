using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// Used to designate the section for Razor layout / container.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class RazorSectionAttribute : Attribute { }
}
