/*
 * Holds a failure definition id and a GUID that is read from the string table when the type loads.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Lighting;

internal static class FailureDefinitions
{
    private static FailureDefinitionId failureDefinitionId;
    private static readonly Guid failureGuid=new Guid(StringTable.GetString(521925780));
}
