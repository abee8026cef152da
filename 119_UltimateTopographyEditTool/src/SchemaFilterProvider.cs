using System;
using Autodesk.Revit.DB.ExtensibleStorage;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Builds a storage filter keyed to one fixed schema GUID, resolved once per instance.
/// </summary>
internal sealed class SchemaFilterProvider : IFilterProvider
{
	private readonly ExtensibleStorageFilter storageFilter;

	private readonly Guid schemaGuid = new Guid(StringResolver.Lookup2(-1193607493));

	public SchemaFilterProvider()
	{
		storageFilter = new ExtensibleStorageFilter(schemaGuid);
	}
}
