using System;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Stores a SelectionResult in extensible storage under its own schema.
/// </summary>
internal sealed class WallTypeRegistration : ExtensibleDataStore<SelectionResult>, IProviderStore
{
    public WallTypeRegistration()
    {
    }

    protected override Guid GetSchemaGuid()
    {
        return new Guid(ResourceStrings.GetString(81268846));
    }

    protected override string GetSchemaNameSuffix()
    {
        return ResourceStrings.GetString(81268803);
    }

    public SelectionResult LoadProvider(Document doc)
    {
        // A document with nothing stored yields a failure result rather than null.
        return base.Load(doc) ?? SelectionResult.Failure();
    }
}
