using System;

namespace DorleLin.Annotations
{
  // Xaml attribute.
  // <summary>
  // Used to designate ItemsControl inheritors
  // </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class XamlItemsControlAttribute : Attribute
  {
    /// <summary>
    /// Marker with no data, allowed only on classes.
    /// </summary>
    public XamlItemsControlAttribute() { }
  }
}
