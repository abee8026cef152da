using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;

/// <summary>
///     Схема доп.хранилища
/// </summary>
internal sealed class SlopeRangeStorage
{
    /// <summary>
    /// Schema instance for this storage, separate from the fixed GUID below.
    /// </summary>
    private Schema _schema;

    /// <summary>
    ///     Guid схемы
    /// </summary>
    private readonly Guid d = new Guid(ProjectGuid
        .SimpleSlopeRangeStorageGuid_2024);
}
