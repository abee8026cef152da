/*
 * Loads sketch line data for a document and a reference through three Load overloads, called in a
 * fixed order.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class SketchLineLoader
{
    private Document document;
    private IList<XYZ> points;
    private IInterfaceManager interfaceManager;
    private IElementPointExtractor pointExtractor;
    private Reference reference;
    private IList<CurveAnchor> anchors;
    private IList<CurveAnchor> previousAnchors;
    private ElementResolver elementResolver;
    private ISegmentWriter segmentWriter;
    private bool isLoaded;

    /// <summary>
    /// The order matters. First the flag overload runs, then the document and reference overload,
    /// and only then the reference is read into the list stored in points.
    /// </summary>
    public SketchLineLoader(Document document, Reference reference)
    {
        Load(false);
        Load(document, reference);
        IList<XYZ> loadedPoints = Load(reference);
        points = loadedPoints;
    }
}
