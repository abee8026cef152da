using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// Used to designate a data source to automatically insert template values when creating a live template.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
  public sealed class ValueProviderAttribute : Attribute
  {
    private readonly string om;

    /// <summary>
    /// May be repeated on one member; each instance names a single value source.
    /// </summary>
    public ValueProviderAttribute([NotNull] string name)
    {
      om = name;
    }

    [NotNull]
    public string Name => om;
  }
}
