namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using System;

/// <summary>
/// Класс для навязывания ошибки в проекте
/// </summary>
internal static class FailureReporter
{
    /// <summary>
    /// Уникальный ключ описания ошибки
    /// </summary>
    private static readonly Guid _guidFailure = Guid.Parse("00A23E4C-2112-4173-936C-2E5817265F62");

    /// <summary>
    /// Описание ошибки
    /// </summary>
    private static FailureDefinitionId _failDefId;

    /// <summary>
    /// Регистрация ошибки в проекте
    /// </summary>
    public static void DefineFailure()
    {
        // Definition is created once per session. Creation errors, such as the id already
        // existing, are ignored, and the id stays set.
        if (_failDefId != null) return;
        _failDefId = new FailureDefinitionId(_guidFailure);
        try
        {
            FailureDefinition.CreateFailureDefinition(_failDefId, FailureSeverity.Warning,
            LocalizationHelper.Localize("MissingGroupsFailure"));
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Публикует ошибку в документе
    /// </summary>
    /// <param name="doc">Документ Revit</param>
    public static void ReportFailure(Document doc)
    {
        // Nothing is posted if DefineFailure was never called.
        if (_failDefId == null) return;
        try
        {
            FailureMessage message = new FailureMessage(_failDefId);
            doc.PostFailure(message);
        }
        catch (Exception) { }
    }
}
