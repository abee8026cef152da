using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// Used to register a injected property for a Razor Page
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class RazorInjectionAttribute : Attribute
  {
    private readonly string of;
    private readonly string og;

    /// <summary>
    /// Both strings are stored as given: the injected type name and the field name for it.
    /// </summary>
    public RazorInjectionAttribute([NotNull] string type, [NotNull] string fieldName)
    {
      of = type;
      og = fieldName;
    }

    [NotNull]
    public string Type => of;

    [NotNull]
    public string FieldName => og;
  }
}
