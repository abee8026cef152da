/*
 * Mirrors an EnvRangeSchema as a flat set of properties, with each colour list split into separate
 * red, green and blue byte lists. The parameterless constructor leaves every property at its
 * default, so lists stay null until they are assigned.
 */
using System.Collections.Generic;
using System.Linq;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Misc;

internal sealed class ColorRangeSchema
{
    public ColorRangeSchema()
    {
    }

    /// <summary>
    /// Entry i of RValues, GValues and BValues together rebuild colour i. For example, Colors of
    /// (255,0,10) and (0,128,0) give RValues [255,0], GValues [0,128] and BValues [10,0]. Each
    /// ToList builds a new list, so later edits to schema.Colors are not seen here. Values and
    /// ValidList are assigned as they are, not rebuilt.
    /// </summary>
    public ColorRangeSchema(EnvRangeSchema schema)
    {
        Name = schema.Name;
        Values = schema.Values;
        RValues = schema.Colors.Select(x => x.Red).ToList();
        GValues = schema.Colors.Select(x => x.Green).ToList();
        BValues = schema.Colors.Select(x => x.Blue).ToList();
        // Anchor colours are split by the same rule, separately from Colors.
        RValuesAnchor = schema.AnchorColors.Select(x => x.Red).ToList();
        GValuesAnchor = schema.AnchorColors.Select(x => x.Green).ToList();
        BValuesAnchor = schema.AnchorColors.Select(x => x.Blue).ToList();
        IsValidValues = schema.ValidList;
        AnalysType = schema.AnalysType;
        Guid = schema.Guid;
        ElevationBaseElementUniqueId = schema.ElevationBaseElementGuid;
        ColorSchemeUniqueId = schema.ColorSchemeUniqueId;
        NumberOfRanges = schema.NumberOfRanges;
        Range = schema.RangeStep;
        SchemaCreationRule = schema.SchemaCreationRule;
    }

    public string Name { get; set; }

    public IList<double> Values { get; set; }

    public IList<byte> RValues { get; set; }

    public IList<byte> GValues { get; set; }

    public IList<byte> BValues { get; set; }

    public IList<byte> RValuesAnchor { get; set; }

    public IList<byte> GValuesAnchor { get; set; }

    public IList<byte> BValuesAnchor { get; set; }

    public IList<bool> IsValidValues { get; set; }

    public AnalysType AnalysType { get; set; }

    public string Guid { get; set; }

    public string ElevationBaseElementUniqueId { get; set; }

    public string ColorSchemeUniqueId { get; set; }

    public int NumberOfRanges { get; set; }

    public double Range { get; set; }

    public SchemaCreationRule SchemaCreationRule { get; set; }
}
