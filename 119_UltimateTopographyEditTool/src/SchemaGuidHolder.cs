using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Holds one fixed schema GUID, resolved when the object is built.
/// </summary>
internal sealed class SchemaGuidHolder
{
	private readonly Guid schemaGuid = new Guid(StringResolver.Lookup2(-1193622949));
}
