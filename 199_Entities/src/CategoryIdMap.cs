using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class CategoryIdMap : IElementProcessor
{
    private ICategoryResolver _resolver;

    /// <summary>
    /// Option to parameter name lookup. Every option used for lookup must have a key here, or the
    /// lookup throws.
    /// </summary>
    private Dictionary<TargetOption, string> _parameterNames = new Dictionary<TargetOption, string>
    {
        { TargetOption.MixName, "" },
        { TargetOption.TypeName, "" },
        { TargetOption.Density, "" },
        { TargetOption.PlantMix, "" },
        { TargetOption.TotalPlantCount, "" },
        { TargetOption.Thumbnail, "" },
        { TargetOption.PlantCount, "" },
        { TargetOption.Spacing, "" }
    };

    /// <summary>
    /// Filled lazily per option.
    /// </summary>
    private Dictionary<TargetOption, ElementId> _categoryIds = new Dictionary<TargetOption, ElementId>();
}
