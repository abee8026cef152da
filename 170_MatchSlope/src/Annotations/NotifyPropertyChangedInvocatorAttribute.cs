using System;

namespace MatchSlope.Annotations
{
  /// <summary>
  /// Marks the method that raises PropertyChanged.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
  {
  }
}
