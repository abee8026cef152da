using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// Used for configuration of Resharper for correct support of Razor files, especially in Visual Studio
  /// <code>[assembly: RazorImportNamespace("Microsoft.AspNetCore.Mvc.Razor")]</code>
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class RazorImportNamespaceAttribute : Attribute
  {
    private readonly string oe;

    /// <summary>
    /// May be applied several times per assembly, one namespace name per attribute, stored
    /// unchanged.
    /// </summary>
    public RazorImportNamespaceAttribute([NotNull] string name)
    {
      oe = name;
    }

    [NotNull]
    public string Name => oe;
  }
}
