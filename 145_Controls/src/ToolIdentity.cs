using System;

internal sealed class ToolIdentity
{
    /// <summary>
    /// A fixed literal, so every instance carries the same id.
    /// </summary>
    private Guid id = new Guid("24DF2285-E8B3-4952-9B64-17F22DDD2878");
}
