using System.Collections.Generic;
using Autodesk.Revit.DB;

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
