using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Holds the document, the picked reference and the collectors that the face selection is built
/// from.
/// </summary>
internal sealed class FaceSelectionBuilder
{
    private readonly Document document;
    private readonly Reference reference;
    private readonly IList<TopologyCollector> collectors;
    public FaceSelectionBuilder(Document doc, Reference elemRef, IList<TopologyCollector> drawableShapes)
    {
        document = doc;
        reference = elemRef;
        collectors = drawableShapes;
    }
}
