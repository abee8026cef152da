using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// Designate the method parameter by which to pass text when calling CSHTML Razor methods designated with the attribute <see cref="RazorWriteMethodAttribute"/>
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class RazorWriteMethodParameterAttribute : Attribute { }
}
