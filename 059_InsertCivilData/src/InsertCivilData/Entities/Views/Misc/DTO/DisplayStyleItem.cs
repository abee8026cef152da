/*
 * Wraps a Revit display style or a station interval type for display as a named item. A display
 * style takes its name from the translation dictionary and is valid only when that name is not
 * blank. A station interval item starts with its type's name and can rebuild it with a formatted
 * length range appended.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.UnitsConverter;
using InsertCivilData.IoC;
using InsertCivilData.Services;

namespace InsertCivilData.Entities.Views.Misc.DTO;
using Translation = RhinoImport.Translation;

internal class DisplayStyleItem
{
    public DisplayStyleItem(DisplayStyle displayStyle)
    {
        DisplayStyle = displayStyle;
        // Name must be assigned before IsValid, because IsValid is computed from it.
        Name = GetName();
        IsValid = !string.IsNullOrWhiteSpace(Name);
    }

    public DisplayStyle DisplayStyle { get; }
    public string Name { get; }
    public bool IsValid { get; }

    private string GetName()
    {
        var displayStyle = DisplayStyle;
        // Only five styles map to a name; any other style falls to the empty string, which makes
        // IsValid false.
        return displayStyle switch
        {
            DisplayStyle.Wireframe => Translation.Dictionary.DisplayStyleWireframe,
            DisplayStyle.HLR => Translation.Dictionary.DisplayStyleHiddenLine,
            DisplayStyle.ShadingWithEdges => Translation.Dictionary.DisplayStyleShaded,
            DisplayStyle.FlatColors => Translation.Dictionary.DisplayStyleFlatColors,
            DisplayStyle.RealisticWithEdges => Translation.Dictionary.DisplayStyleRealistic,
            _ => string.Empty
        };
    }
}
internal class StationIntervalTypeItem(StationIntervalType stationIntervalType)
{
    public StationIntervalType Type { get; } = stationIntervalType;
    public string Name { get; private set; } = stationIntervalType.GetName();
    /// <summary>
    /// Each call rebuilds the name from Type.GetName(), so calling it again replaces the range
    /// suffix instead of appending a second one.
    /// </summary>
    public void AddPostFixToName(double startValue, double endValue)
    {
        // The converter is resolved from the container on every call, so it uses the units held by
        // that shared converter at call time.
        IUnitsConverter revitModelUnitsConverter = IoCContainer.ResolveMain<IUnitsConverter>();
        var startValueString = revitModelUnitsConverter.Format(startValue, InternalUnitType.Length);
        var endValueString = revitModelUnitsConverter.Format(endValue, InternalUnitType.Length);
        Name = $"{Type.GetName()} ({startValueString} - {endValueString})";
    }
}
