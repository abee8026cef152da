using System;

/// <summary>
/// Holds a view identifier decoded from a constant.
/// </summary>
internal sealed class ViewIdHolder
{
    private Guid _ViewId = new Guid(ConstantDecoder.Decode(609442378));
}
