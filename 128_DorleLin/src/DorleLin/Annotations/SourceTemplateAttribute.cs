/*
 * Marker attribute with no data that applies only to methods.
 */
using System;

namespace DorleLin.Annotations
{
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class SourceTemplateAttribute : Attribute
  {
  }
}
