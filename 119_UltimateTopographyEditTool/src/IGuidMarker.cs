/*
 * Declares internal contracts around topography surfaces and sketches. They cover editing a
 * surface between two profile points, splitting curves, creating sketch nodes, resolving faces
 * from a reference, building topography elements, and setting inner lines. They also cover marking
 * elements by GUID, enabling edits and picking points. Many receive a Document, UIDocument or
 * UIApplication through Initialize or SetDocument, and pass points as IProfilePoint or XYZ lists
 * and geometry as Curve lists.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names


internal interface ISurfaceEditor
{
    void Initialize(Autodesk.Revit.DB.Document doc);
    void Update(IProfilePoint startNode, IProfilePoint endNode, IList<IProfilePoint> boundaryEdgeList, IList<Curve> pointList);
    void Reset();
    void Finish();
}

internal interface ICurveSplitter2
{
    (IList<Curve> curveList, IList<Autodesk.Revit.DB.XYZ> pointListOfSelectedCurve) SplitCurves(
        IProfilePoint startNode, IProfilePoint endNode, IList<IProfilePoint> boundaryEdgeList, IList<Curve> originalSketchCurveEndNode,  RangeBound topographyParameterFromTopographyEditTool);
}

internal interface ISelectionProvider
{
    IList<IProfilePoint> CreateSketchNodes(Autodesk.Revit.DB.XYZ p);
    void SetDocument(Autodesk.Revit.UI.UIDocument uidoc);
    void DeleteCreatedSketches();
}

internal interface IFaceResolver
{
    void Initialize(Document doc);
    IList<Autodesk.Revit.DB.Face> GetFaces(Reference candidateTopographySurfaceReference);
}

internal interface IReferenceSource
{
    void Initialize(UIApplication uiapp);
    Reference GetReference();
}

internal interface ITopographyFactory
{
    /// <summary>
    /// An ITopographyElement comes either from an existing element id or from a list of points.
    /// </summary>
    ITopographyElement CreateFromElementId(Autodesk.Revit.DB.Document doc,
    Autodesk.Revit.DB.ElementId linkedSurfaceId);
    ITopographyElement CreateFromPoints(Document doc, IList<Autodesk.Revit.DB.XYZ> sketchCurveLineList);
}

internal interface IInnerLineSetter
{
    /// <summary>
    /// SetCurves has one overload that takes an isClosed flag and one that does not.
    /// </summary>
    void SetCurves(IList<Curve> curves, bool isClosed);
    void SetCurves(IList<Curve> curves);
    void Initialize(Document doc);
    void MoveToLevel(ElementId levelId);
    void SetVisible(bool isVisible);
    void SetLineStyle(InnerLineStyle lineStyle);
}

internal interface IGuidMarker
{
    /// <summary>
    /// Here the schema Guid comes from a method, while IMarkable exposes its Guid as a property.
    /// </summary>
    Guid SchemaId();
    void WriteEntity(Element element);
}

internal interface IMarkable
{
    Guid Guid { get; }

    void Set(Element element);
    /// <summary>
    /// IsMarked answers with a bool for the given Element, the counterpart of Set.
    /// </summary>
    bool IsMarked(Element element);
}

internal interface IElementChecker2
{
    /// <summary>
    /// The bool result tells whether editing was enabled; showMessage is chosen by the caller for
    /// each call.
    /// </summary>
    bool TryEnableEdit(UIApplication uiapp, ElementId elementId, bool showMessage);
}

internal interface IElementIdProvider
{
    IList<ElementId> GetElementIds(UIDocument uidoc);
}

/// <summary>
/// Extends IDisposable, so callers should dispose a point picker when done, for example with a
/// using block.
/// </summary>
internal interface IPointPicker : IDisposable
{
    /// <summary>
    /// The points list is passed in alongside the element ids and a MatchReferenceSurfaceType mode.
    /// </summary>
    void PickPoints(UIApplication uiapp, IList<ElementId> elementIds, IList<XYZ> points, UltimateTopographyEditTool.Common.EnumsNS.MatchReferenceSurfaceType mergeMode);
}

internal interface IPairValidator
{
    (bool, bool) Execute(UIApplication uiapp, IList<ElementId> elementIds);
    /// <summary>
    /// The isFirst flag picks which set of profile points is returned.
    /// </summary>
    IList<IProfilePoint> GetPoints(bool isFirst);
}
