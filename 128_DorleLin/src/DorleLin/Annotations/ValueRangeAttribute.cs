/*
 * Attribute for ranges that can be repeated on methods, parameters, properties, fields and
 * delegates. It stores both bounds as boxed objects, so readers must check whether each one holds
 * a long or a ulong.
 */
using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// Setting the permissible value range for use in the code analysis.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Delegate, AllowMultiple = true)]
  public sealed class ValueRangeAttribute : Attribute
  {
    private readonly object oo;
    private readonly object op;
    
    public ValueRangeAttribute(long from, long to)
    {
      oo = from;
      op = to;
    }

    public ValueRangeAttribute(ulong from, ulong to)
    {
      oo = from;
      op = to;
    }

    /// <summary>
    /// A single value sets both bounds, so ValueRange(5) gives From 5 and To 5.
    /// </summary>
    public ValueRangeAttribute(long value) => oo = op = value;
    
    public ValueRangeAttribute(ulong value) => oo = op = value;

    public object From => oo;

    public object To => op;
  }
}
