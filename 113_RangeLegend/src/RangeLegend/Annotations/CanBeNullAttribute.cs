using System;

namespace RangeLegend.Annotations {
    /// <summary>
    /// Indicates that the value of the marked element could be null sometimes, so checking for null
    /// is required before its usage.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter)]
    public sealed class CanBeNullAttribute : Attribute { }
}
