using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.BoundingBoxExtensionsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on BoundsCache, its implementation.
/// </summary>
internal interface IBoundingBoxProvider
{
    void Reset(Document document);
}
