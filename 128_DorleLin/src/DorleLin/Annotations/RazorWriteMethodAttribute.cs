using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// Designate a CSHTML Razor method that writes text to the output. 
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class RazorWriteMethodAttribute : Attribute { }
}
