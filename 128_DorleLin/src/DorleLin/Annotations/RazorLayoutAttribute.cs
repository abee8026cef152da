using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// Designates the main layout page (package, container page).
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class RazorLayoutAttribute : Attribute
  {
    /// <summary>
    /// Marker with no data, allowed only on properties.
    /// </summary>
    public RazorLayoutAttribute() { }
  }
}
