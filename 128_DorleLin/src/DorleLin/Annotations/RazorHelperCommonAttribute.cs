using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// All pages linked to a common helper page (have <b>RazorHelperCommon</b> attribute), have access to the methods of the helper page as of the current page's class in which they are included
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class RazorHelperCommonAttribute : Attribute
  {
    /// <summary>
    /// Marker only, carrying no data and allowed on methods.
    /// </summary>
    public RazorHelperCommonAttribute() { }
  }
}
