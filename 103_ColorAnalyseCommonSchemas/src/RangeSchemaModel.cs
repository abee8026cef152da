/*
 * Holds an EnvRangeSchema in a flat form where each color list is split into three parallel byte
 * lists for red, green and blue. The EnvRangeSchema constructor performs that split, and
 * ToEnvRangeSchema rejoins the channels by index and resolves the base element in a given Revit
 * document. The parameterless constructor leaves every list null, so the lists must be assigned
 * before ToEnvRangeSchema is called.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Misc;

internal sealed class RangeSchemaModel
{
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

    public RangeSchemaModel()
    {
    }

    public RangeSchemaModel(EnvRangeSchema x)
    {
        Name = x.Name;
        Values = x.Values;
        // Index k in RValues, GValues and BValues together gives one color; the anchor lists
        // follow the same pattern.
        RValues = x.Colors.Select(c => c.Red).ToList();
        GValues = x.Colors.Select(c => c.Green).ToList();
        BValues = x.Colors.Select(c => c.Blue).ToList();
        RValuesAnchor = x.AnchorColors.Select(c => c.Red).ToList();
        GValuesAnchor = x.AnchorColors.Select(c => c.Green).ToList();
        BValuesAnchor = x.AnchorColors.Select(c => c.Blue).ToList();
        IsValidValues = x.ValidList;
        AnalysType = x.AnalysType;
        Guid = x.Guid;
        ElevationBaseElementUniqueId = x.ElevationBaseElementGuid;
        ColorSchemeUniqueId = x.ColorSchemeUniqueId;
        NumberOfRanges = x.NumberOfRanges;
        // The schema's RangeStep is stored under the name Range.
        Range = x.RangeStep;
        SchemaCreationRule = x.SchemaCreationRule;
    }

    public EnvRangeSchema ToEnvRangeSchema(Document doc)
    {
        // Colors are rebuilt by the index of RValues, so GValues and BValues need at least as many
        // entries; R[1]=10, G[1]=20, B[1]=30 gives Color(10, 20, 30).
        var colors = RValues.Select((x, k) => new Color(x, GValues[k], BValues[k])).ToList();
        var colorsAnchor = RValuesAnchor.Select((x, k) => new Color(x, GValuesAnchor[k], BValuesAnchor[k])).ToList();
        // If no element with the stored unique id is found, or it is no longer valid, string.Empty
        // is passed in place of the id.
        var element = doc.GetElement(ElevationBaseElementUniqueId);

        return new EnvRangeSchema(Name, 
                                  AnalysType, 
                                  Values,
                                  colors, 
                                  colorsAnchor, 
                                  IsValidValues,
                                  Guid,
                                  IsNotNullAndValid(element) ? element.UniqueId : string.Empty,
                                  ColorSchemeUniqueId,
                                  NumberOfRanges,
                                  Range,
                                  SchemaCreationRule);
    }

    /// <summary>
    /// IsValidObject is false when the Revit element behind the object no longer exists.
    /// </summary>
    private bool IsNotNullAndValid(Element x)
    {
        return x != null && x.IsValidObject;
    }
}
