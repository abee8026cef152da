/*
 * Declares attribute classes that only carry metadata for code-analysis tooling; none has behavior
 * of its own. The marker attributes have no members. The rest store their constructor arguments in
 * private readonly fields marked DebuggerBrowsable Never and expose them through read-only
 * properties, so the debugger shows each value once, through its property. AttributeUsage on each
 * class limits the targets it may be applied to.
 */
using System;
using System.Diagnostics;

namespace DWGRCS.Annotations;

[AttributeUsage(AttributeTargets.Method)]
public sealed class RazorWriteMethodAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class RazorWriteMethodParameterAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
public sealed class RegexPatternAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Method)]
public sealed class SourceTemplateAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Delegate)]
public sealed class StringFormatMethodAttribute : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly string _formatParameterName;

    /// <summary>
    /// Keeps the name of the method's format-string parameter, which FormatParameterName returns
    /// unchanged.
    /// </summary>
    public StringFormatMethodAttribute([NotNull] string formatParameterName)
    {
        _formatParameterName = formatParameterName;
    }

    [NotNull]
    public string FormatParameterName => _formatParameterName;
}

/// <summary>
/// Still usable, but any use is reported as obsolete with this message, which points to the
/// ContractAnnotation form instead.
/// </summary>
[Obsolete("Use [ContractAnnotation('=> halt')] instead")]
[AttributeUsage(AttributeTargets.Method)]
public sealed class TerminatesProgramAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.All)]
public sealed class UsedImplicitlyAttribute : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ImplicitUseKindFlags _useKindFlags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ImplicitUseTargetFlags _targetFlags;

    /// <summary>
    /// Every shorter constructor chains to the two-argument one and fills any flag it was not given
    /// with Default.
    /// </summary>
    public UsedImplicitlyAttribute()
        : this(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.Default)
    {
    }

    public UsedImplicitlyAttribute(ImplicitUseKindFlags useKindFlags)
        : this(useKindFlags, ImplicitUseTargetFlags.Default)
    {
    }

    public UsedImplicitlyAttribute(ImplicitUseTargetFlags targetFlags)
        : this(ImplicitUseKindFlags.Default, targetFlags)
    {
    }

    public UsedImplicitlyAttribute(ImplicitUseKindFlags useKindFlags, ImplicitUseTargetFlags targetFlags)
    {
        _useKindFlags = useKindFlags;
        _targetFlags = targetFlags;
    }

    public ImplicitUseKindFlags UseKindFlags => _useKindFlags;

    public ImplicitUseTargetFlags TargetFlags => _targetFlags;
}

/// <summary>
/// AllowMultiple lets one member carry several provider names.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true)]
public sealed class ValueProviderAttribute : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly string _name;

    public ValueProviderAttribute([NotNull] string name)
    {
        _name = name;
    }

    [NotNull]
    public string Name => _name;
}

/// <summary>
/// From and To are boxed as object, so their runtime type is long or ulong depending on which
/// constructor ran; unboxing to the other type throws InvalidCastException.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true)]
public sealed class ValueRangeAttribute : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly object _from;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly object _to;

    public ValueRangeAttribute(long from, long to)
    {
        _from = from;
        _to = to;
    }

    public ValueRangeAttribute(ulong from, ulong to)
    {
        _from = from;
        _to = to;
    }

    /// <summary>
    /// The single-value forms describe a one-point range: ValueRange(5) gives From = To = 5, boxed
    /// as long.
    /// </summary>
    public ValueRangeAttribute(long value)
    {
        _from = _to = value;
    }

    public ValueRangeAttribute(ulong value)
    {
        _from = _to = value;
    }

    public object From => _from;

    public object To => _to;
}

[AttributeUsage(AttributeTargets.Property)]
public sealed class XamlItemBindingOfItemsControlAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Property)]
public sealed class XamlItemStyleOfItemsControlAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class XamlItemsControlAttribute : Attribute
{
}
