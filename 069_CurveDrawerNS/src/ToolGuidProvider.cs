/*
 * Document initializer that keeps a fixed tool identifier in a readonly field.
 */
using System;

internal sealed partial class ToolGuidProvider : IDocumentInitializer
{
    private readonly Guid m_toolId = new Guid("00000000-0000-0000-0000-000000000001");
}
