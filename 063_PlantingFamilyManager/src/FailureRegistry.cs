/*
 * Same shape as FailureDefinitions, with its own string table GUID entry and failure definition
 * id.
 */
using System;
using Autodesk.Revit.DB;

internal static class FailureRegistry
{
    private static FailureDefinitionId failureDefinitionId;
    private static readonly Guid failureGuid = new Guid (StringTable.GetString (521925853));
}
