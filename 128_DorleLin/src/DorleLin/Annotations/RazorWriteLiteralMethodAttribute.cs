using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// Designates a CSHTML Razor method that writes a literal to the output. 
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class RazorWriteLiteralMethodAttribute : Attribute { }
}
