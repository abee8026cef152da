/*
 * Marker attribute with no data that applies only to properties.
 */
using System;

namespace DorleLin.Annotations
{
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class XamlItemBindingOfItemsControlAttribute : Attribute
  {
    public XamlItemBindingOfItemsControlAttribute() { }
  }
}
