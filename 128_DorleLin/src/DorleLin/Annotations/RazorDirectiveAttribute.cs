/*
 * Assembly-level attribute that stores one Razor directive string per use; AllowMultiple lets an
 * assembly carry several.
 */
using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// Indicates directives of Razor engine 
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class RazorDirectiveAttribute : Attribute
  {
    private readonly string od;

    public RazorDirectiveAttribute([NotNull] string directive)
    {
      od = directive;
    }

    [NotNull]
    public string Directive => od;
  }
}
