/*
 * Holds an extensible storage filter built for one fixed schema GUID, which matches elements
 * carrying data of that schema.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;

internal sealed partial class SchemaRecordFilter : IElementFilterFactory
{
    private readonly ExtensibleStorageFilter _schemaFilter;

    private readonly Guid _schemaId = new Guid("6E74C83C-1FCE-4FEE-A5A1-BD84F2B2A022");

    public SchemaRecordFilter()
    {
        _schemaFilter = new ExtensibleStorageFilter(_schemaId);
    }
}
