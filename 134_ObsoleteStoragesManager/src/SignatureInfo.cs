using System;

/// <summary>
/// The signature of a delegate type that DynamicDelegateFactory defines: its return type and its
/// parameter types.
/// </summary>
internal sealed class SignatureInfo
{
    public Type wo;

    public Type[] wp;
}
