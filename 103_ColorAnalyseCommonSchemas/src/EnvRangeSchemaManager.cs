/*
 * Manages the colour range schemas for elevation and slope analysis in a Revit document. Prepare
 * loads the stored schemas through the range store, groups them by analysis type and builds one
 * generated default for Elevation or Slope when the document holds none of that type. The query,
 * set and lookup methods all read or replace that per-type dictionary, so Prepare must run before
 * any of them. Validate writes the dictionary back to the store, while SaveRanges appends imported
 * schemas to a fresh load instead of to the dictionary.
 */
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Misc;
using ColorAnalyseCommonSchemas.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using SystemUnitType = Autodesk.Revit.DB.DisplayUnitType;

internal sealed class EnvRangeSchemaManager : IRangeService
{
    private readonly IRangeStore rangeStore;
    private readonly IColorPalette colorPalette;
    private readonly IMultilangProvider multilangProvider;
    /// <summary>
    /// Keyed by analysis type; stays null until Prepare runs, and keys beyond Elevation and Slope
    /// exist only if loaded schemas carry them.
    /// </summary>
    private IDictionary<AnalysType, IList<EnvRangeSchema>> defaultSchemas;
    private Document doc;

    public EnvRangeSchemaManager(IRangeStore rangeStore,
 IColorPalette colorPalette, IMultilangProvider multilangProvider)
    {
        this.rangeStore = rangeStore;
        this.colorPalette = colorPalette;
        this.multilangProvider = multilangProvider;
    }

    public void Prepare(Document doc)
    {
        this.doc = doc;
        // Stored schemas win: a default is generated below only for a type absent from this
        // grouping.
        defaultSchemas = GetAllSchemas(doc).GroupBy(s => s.AnalysType).ToDictionary(g => g.Key, g => (IList<EnvRangeSchema>)g.ToList());

        foreach (var type in new[] { AnalysType.Elevation, AnalysType.Slope })
        {
            if (!defaultSchemas.ContainsKey(type))
                defaultSchemas[type] = GetDefaultSchemas(type);
        }
    }

    /// <summary>
    /// Throws for any type other than Slope or Elevation, so Prepare asks only for those two.
    /// </summary>
    private IList<EnvRangeSchema> GetDefaultSchemas(AnalysType x)
    {
        switch (x)
        {
            case AnalysType.Slope:
                return GetSlopeSchemas();
            case AnalysType.Elevation:
                return GetElevationSchemas();
            default:
                throw new ArgumentOutOfRangeException(SimpleStrings.NotSupportedAnalysType, x, null);
        }
    }

    private IList<EnvRangeSchema> GetElevationSchemas()
    {
        int nRange = 7;
        IList<Autodesk.Revit.DB.Color> colors;
        // The document's length display unit picks the imperial or non-imperial constants below.
        SystemUnitType sut = GetUnitSystemType();
        var isImperial = IsImperial(sut);
        var rangeMax = GetRangeMax(isImperial);
        var rangeMin = GetRangeMin(isImperial);
        var rangeInterval = GetRangeInterval(isImperial);
        // Builds nRange - 1 starts stepping by rangeMax from rangeMin; for imperial units that
        // gives -50, -30, -10, 10, 30, 50.
        var rangeStart = Enumerable.Range(0, nRange - 1).Select(i => rangeMin + i * rangeMax).ToList();
        var styleGuide = this.colorPalette.GetDefaultScheme();
        // The palette is asked for nRange colours, and every range starts with its flag set to
        // false.
        colors = GetColors(styleGuide.Colors, nRange);

        var defaultFlags = Enumerable.Range(0, nRange).Select(i => false).ToList();
        var result = new EnvRangeSchema(multilangProvider.GetText(MultiLangKey.DefaultElevationSchemaName), AnalysType.Elevation, rangeStart, colors,
            new List<Autodesk.Revit.DB.Color>(), defaultFlags, null, string.Empty,
            styleGuide.UniqueId, nRange, rangeInterval, SchemaCreationRule.NumberOfRanges);
        return new[] { result };
    }

    private double GetRangeInterval(bool isImperial)
    {
        if (isImperial)
            return 10;
        else
            return 16.404199475065617;
    }

    private double GetRangeMin(bool isImperial)
    {
        if (isImperial)
            return -50;
        else
            return -82.02099737532808;
    }

    private double GetRangeMax(bool isImperial)
    {
        if (isImperial)
            return 20;
        else
            return 32.808398950131235;
    }

    private bool IsImperial(SystemUnitType sut)
    {
        // Only these four foot and inch display units count as imperial; every other unit takes
        // the non-imperial values.
        return sut.Equals(SystemUnitType.DUT_DECIMAL_FEET) || sut.Equals(SystemUnitType.DUT_FEET_FRACTIONAL_INCHES) || sut.Equals(SystemUnitType.DUT_DECIMAL_INCHES) || sut.Equals(SystemUnitType.DUT_FRACTIONAL_INCHES);
    }

    private SystemUnitType GetUnitSystemType()
    {
        return doc.GetUnits().GetFormatOptions(Autodesk.Revit.DB.UnitType.UT_Length).DisplayUnits;
    }

    private IList<EnvRangeSchema> GetSlopeSchemas()
    {
        // Eight fixed starts give n = 9, so the palette is asked for nine colours and nine flags.
        List<double> rangeStarts = new List<double>() { 0.02, 0.05, 1.0 / 12, 0.125, 1.0 / 6, 1.0 / 3, 1.0 / 2, 1 };
        int n = rangeStarts.Count + 1;
        var styleGuide = this.colorPalette.GetDefaultScheme();
        var colors = GetColors(styleGuide.Colors, n);

        var defaultFlags = Enumerable.Range(0, n).Select(i => false).ToList();
        var result = new EnvRangeSchema(multilangProvider.GetText(MultiLangKey.DefaultSlopeSchemaName), AnalysType.Slope, rangeStarts, colors,
            new List<Autodesk.Revit.DB.Color>(), defaultFlags, null, string.Empty,
            styleGuide.UniqueId, n, 1, SchemaCreationRule.NumberOfRanges);
        return new[] { result };
    }

    private IList<Autodesk.Revit.DB.Color> GetColors(IList<Autodesk.Revit.DB.Color> colorsBase, int n)
    {
        return this.colorPalette.ApplyPalette(colorsBase, n);
    }

    private IList<EnvRangeSchema> GetAllSchemas(Document doc)
    {
        return this.rangeStore.LoadRanges(doc);
    }

    public IList<EnvRangeSchema> GetRanges(AnalysType x)
    {
        // Undefined means both types, Slope schemas first and then Elevation.
        if (x.Equals(AnalysType.Undefined))
        {
            return GetRanges(AnalysType.Slope).Concat(GetRanges(AnalysType.Elevation)).ToList();
        }
        // Returns a new list, so callers can change it without touching the dictionary; a type
        // with no key throws KeyNotFoundException.
        return defaultSchemas[x].Select(s => s).ToList();
    }

    public IList<EnvRangeSchema> GetRanges()
    {
        return
            defaultSchemas.SelectMany(kvp => kvp.Value)
                .OrderBy(s => s.AnalysType + s.Name).ToList();
    }

    public void SetRanges(IList<EnvRangeSchema> value)
    {
        // Schemas of other types in the input are dropped, and a type missing from the input
        // leaves an empty list rather than its earlier schemas.
        var slopeSchemas = value.Where(s => s.AnalysType.Equals(AnalysType.Slope)).ToList();
        var elevationSchemas = value.Where(s => s.AnalysType.Equals(AnalysType.Elevation)).ToList();

        defaultSchemas[AnalysType.Slope] = slopeSchemas;
        defaultSchemas[AnalysType.Elevation] = elevationSchemas;
    }

    public void Validate(Document doc)
    {
        // Persists the in-memory schemas of every type, including those changed through SetRanges.
        var schemasToSave = defaultSchemas.SelectMany(kvp => kvp.Value).ToList();
        rangeStore.SaveRanges(doc, schemasToSave);
    }

    public string GetNameOfCurrentSchema(string uniqueId)
    {
        return
               defaultSchemas.SelectMany(kvp => kvp.Value).FirstOrDefault(s => s.Guid.Equals(uniqueId))?.Name
               ?? string.Empty;
    }

    public void SaveRanges(Document doc, List<EnvRangeSchema> importedEnvRanges)
    {
        // Nothing is written when AnyNoNull reports false for the imported list.
        if (!importedEnvRanges.AnyNoNull())
            return;
        // Builds on a fresh load from the store, not the in-memory dictionary, and the dictionary
        // is left unchanged.
        var schemas = GetAllSchemas(doc).Concat(importedEnvRanges).ToList();
        rangeStore.SaveRanges(doc, schemas);
    }

    public EnvRangeSchema GetSchemaByUniqueId(string uniqueId)
    {
        return defaultSchemas.SelectMany(kvp => kvp.Value).FirstOrDefault(s => s.Guid.Equals(uniqueId));
    }
}
