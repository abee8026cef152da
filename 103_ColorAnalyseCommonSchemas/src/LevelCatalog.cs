using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Misc;

/// <summary>
/// Load must be called before GetElevation or GetLevelName; until then only GetLevels copes with
/// the unloaded state.
/// </summary>
internal sealed class LevelCatalog : ITopoExporter
{
    private IList<ElevationPoint> levels;

    public void Load(Document document)
    {
        levels = CollectLevels(document);
    }

    public IList<ElevationPoint> GetLevels()
    {
        return levels ?? new List<ElevationPoint>();
    }

    IList<ElevationPoint> ITopoExporter.GetPoints() => GetLevels();

    public double GetElevation(string targetValue)
    {
        // The base is named by its unique id, as the schemes store it. An unknown id gives
        // elevation 0, which cannot be told apart from a level that really sits at 0.
        return levels.FirstOrDefault(x => x.GetUniqueId() == targetValue)?.GetElevation() ?? 0d;
    }

    public string GetLevelName(string targetName)
    {
        // The name of the base with that unique id, and an empty string for an unknown id.
        return levels.FirstOrDefault(x => x.GetUniqueId() == targetName)?.Name ?? string.Empty;
    }

    private IList<ElevationPoint> CollectLevels(Document document)
    {
        var typeLevels = CollectElevationTypes(document);
        var documentLevels = CollectDocumentLevels(document);
        // Supported elevation types come before the document's Level elements, so the first match
        // by name favours an elevation type.
        return typeLevels.Concat(documentLevels).ToList();
    }

    private IList<ElevationPoint> CollectElevationTypes(Document document)
    {
        return Enum.GetValues(typeof(ElevationType))
            .Cast<ElevationType>()
            .Where(x => ElevationPoint.IsSupported(x))
            .Select(x => new ElevationPoint(document, x))
            .ToList();
    }

    private IList<ElevationPoint> CollectDocumentLevels(Document document)
    {
        return new FilteredElementCollector(document).OfClass(typeof(Level))
            .Cast<Level>()
            .Select(x => new ElevationPoint(x))
            .ToList();
    }
}
