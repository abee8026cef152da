using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Cached elements, types and names for copying. The flags record whether collecting and filtering
/// have already run.
/// </summary>
internal sealed class ElementCollector : ITypeCopier
{
    private Element[] _elements;
    private HashSet<string> _names;
    private bool _isCollected;
    private bool _isFiltered;
    private ElementType[] _elementTypes;
    private Material _material;
    private Document _doc;
}
