using System;

/// <summary>
/// The signature of a delegate type that DelegateTypeFactory defines: its return type and its
/// parameter types.
/// </summary>
internal sealed class AssemblyAnchor
{
    public Type efp;

    public Type[] efq;
}
