using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using DisperseElementsNew.Common;

internal static class ScatterStorage
{
    private static Schema schema;

    private static Guid Guid = new Guid(ProjectGuid.RhinoPointKDGuid);

    private static Guid EmptyFamilyGuid = new Guid(ProjectGuid.RhinoPointKDEmptyFamiliGuId);
}
