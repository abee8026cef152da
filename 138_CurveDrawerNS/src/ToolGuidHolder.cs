/*
 * Gives the tool a fixed Guid, parsed from a resource string at construction.
 */
using System;

internal sealed class ToolGuidHolder : GuidHolderBase
{
    private readonly Guid _toolGuid = new Guid(ResourceDecoder.GetString(-359533983));
}
