/*
 * Declares management of IProfilePoint segments for a topography element. An implementation is set
 * up from a UIApplication, configured with a topography and an on/off flag, fed points, lines or
 * curves, and queried by bounds. Validate, Optimize and Commit are separate steps.
 */
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal interface ISegmentManager
{
    void Initialize(Autodesk.Revit.UI.UIApplication uiApplication);
    void Configure(ITopographyElement topography, bool enabled);
    /// <summary>
    /// ConvertLines has four overloads. The IProfilePoint and XYZ forms return nothing, while the
    /// Line and Curve forms return IProfilePoint lists, so the argument type decides whether a
    /// result comes back.
    /// </summary>
    void ConvertLines(System.Collections.Generic.IList<IProfilePoint> points);
    void AddSegments(System.Collections.Generic.IList<IProfilePoint> points);
    System.Collections.Generic.IList<IProfilePoint> ConvertLines(System.Collections.Generic.IList<Autodesk.Revit.DB.Line> lines);
    bool IsValidSegment(IProfilePoint point);
    bool IsValidFace(CurvePreview preview);
    IProfilePoint CreateSegment(Autodesk.Revit.DB.XYZ point);
    /// <summary>
    /// Takes the RTree.Rectangle type that ISpatialIndexer.CreateBounds returns, so bounds built
    /// there can be passed straight in.
    /// </summary>
    System.Collections.Generic.IList<IProfilePoint> SegmentsInBounds(RTree.Rectangle bounds);
    System.Collections.Generic.IList<IProfilePoint> ConvertLines(System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves);
    void ClearSegments();
    void Refresh();
    void ConvertLines(System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points);
    void Validate();
    void Optimize();
    void Commit();
}
