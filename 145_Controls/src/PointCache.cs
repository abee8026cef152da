using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Keeps one SketchLineLoader per element id plus the loader in current use.
/// </summary>
internal sealed class PointCache : IPointManager
{
    Document document;
    /// <summary>
    /// Not created in the constructor, so it stays null until assigned.
    /// </summary>
    Dictionary<ElementId, SketchLineLoader> loaders;
    SketchLineLoader currentLoader;

    public PointCache() : base()
    {
    }
}
