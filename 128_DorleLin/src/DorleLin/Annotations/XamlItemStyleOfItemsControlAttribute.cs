using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// XAML attribute. Used to designate an element display rule in <b>ItemsControl</b> controls (for example, <b>Style.TargetType="ItemsControl"</b>)
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class XamlItemStyleOfItemsControlAttribute : Attribute
  {
    /// <summary>
    /// Marker only; it carries no data and targets properties.
    /// </summary>
    public XamlItemStyleOfItemsControlAttribute() { }
  }
}
