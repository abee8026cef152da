using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Filter for one fixed schema GUID; the origin starts at the zero point.
/// </summary>
internal sealed class SchemaScanner : ICurveSetStore
{
	private readonly ExtensibleStorageFilter storageFilter;

	private readonly Guid schemaGuid = new Guid(StringResolver.Lookup2(-1193610159));

	private XYZ origin = XYZ.Zero;

	public SchemaScanner()
	{
		storageFilter = new ExtensibleStorageFilter(schemaGuid);
	}
}
