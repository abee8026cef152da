using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// Used by the Razor Toolset to specify the base type for Razor pages.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class RazorPageBaseTypeAttribute : Attribute
  {
    private readonly string oh;
    private readonly string oi;

    /// <summary>
    /// Leaves PageName null, so only the base type is recorded.
    /// </summary>
    public RazorPageBaseTypeAttribute([NotNull] string baseType)
    {
      oh = baseType;
    }
    
    /// <summary>
    /// pageName is not marked NotNull, so PageName may still be null.
    /// </summary>
    public RazorPageBaseTypeAttribute([NotNull] string baseType, string pageName)
    {
      oh = baseType;
      oi = pageName;
    }

    [NotNull]
    public string BaseType => oh;

    [CanBeNull]
    public string PageName => oi;
  }
}
