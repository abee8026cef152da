/*
 * Decides which elements and references a Revit pick may accept for a curb ramp, and redraws a
 * live preview solid as the cursor moves over accepted references. Three flags pick the mode: any
 * mode accepts every host reference, edge mode tracks a second point along the provider's
 * highlighted loop, and face mode tracks points on the host's top faces. Both preview paths
 * extrude a contour upward and write it into one DirectShape, which is created in the first
 * transaction that needs it and reused after that. A point less than one unit from the last
 * accepted point in plan is ignored, so small cursor moves do not rebuild geometry.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurbRampCreator.Common;
using CurbRampCreator.Entities;
using CurbRampCreator.Main.Selection.ManualSelection.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

internal sealed class RampSelectionFilter : ISelectionFilter
{
    private readonly Document _document;
    private readonly RampDataProvider _dataDepartmentExecutor;
    /// <summary>
    /// Last accepted cursor point. The spacing check compares each new point against it in plan,
    /// and it stays null until a point is accepted.
    /// </summary>
    private XYZ _pointOnHost;
    private readonly UIDocument _uIDocument;
    private readonly ElementClassFilter _hostClassFilter;
    /// <summary>
    /// Preview element shared by both drawing paths. It is created inside a transaction on first
    /// need and after that is only reshaped.
    /// </summary>
    private DirectShape _directShapeOfLiveDrawing = null;
    /// <summary>
    /// Working points and preview state. Edge mode replaces it on each accepted move, and face mode
    /// appends to or edits its Points list, so it must be set before face mode runs.
    /// </summary>
    private TempDataFromSelection _tempDataFromSelection = null;
    /// <summary>
    /// Setting one mode flag to true through its setter clears the other two. Setting one to false
    /// leaves the others alone, so all three can end up false, and then AllowReference rejects
    /// everything.
    /// </summary>
    private bool _filteringFloorsAndStairs = true;
    private bool _filteringCeilings = false;
    private bool _filteringNotFirstSelectedElement = false;
    /// <summary>
    /// Stays true until the first face-mode point has been appended. After that, each new point
    /// overwrites the last entry instead of growing the list.
    /// </summary>
    private bool _isFirstPointAdding = true;
    /// <summary>
    /// Passed as the left-side argument when face mode updates the solid data. GetSnapToCorners and
    /// SetSnapToCorners read and write it.
    /// </summary>
    private bool _isNewSolidLeftSide = true;

    public RampSelectionFilter(UIDocument uIDocument, RampDataProvider dataDepartmentExecutor)
    {
        _uIDocument = uIDocument;
        _document = uIDocument.Document;
        _dataDepartmentExecutor = dataDepartmentExecutor;
        _hostClassFilter = new ElementClassFilter(typeof(HostObject));
    }
    /// <summary>
    /// Every element must pass the shared host filter. Outside any mode, only the element whose id
    /// string equals the provider's PickedHostElement is allowed.
    /// </summary>
    public bool AllowElement(Element element)
    {
        bool allow = Main.Selection.ManualSelection.Entities.FiltersFactory.CommonFilters.HostFilter.PassesFilter(element);
        if (!allow)
        {
            return false;
        }
        bool filteringSpecificElement = !_filteringFloorsAndStairs;
        if (filteringSpecificElement)
        {
            bool isNotSameElement = element.Id.ToString() != _dataDepartmentExecutor.ReceiveDataFromSelection().PickedHostElement;
            if (isNotSameElement)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// A null reference is rejected. Edge mode accepts every reference even when its preview could
    /// not be drawn, while face mode accepts only faces that are among the host's top faces.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ position)
    {
        if (reference != null)
        {
            bool filterHandlesModelIntersection = _filteringFloorsAndStairs;

            if (filterHandlesModelIntersection)
            {
                return true;
            }
            bool filterHandlesModelsDifferenceForMoist = _filteringCeilings;
            if (filterHandlesModelsDifferenceForMoist)
            {
                HandlingOtherModelSelection(reference);
                return true;
            }
            bool filterHandlesModelsDifference = _filteringNotFirstSelectedElement;
            if (filterHandlesModelsDifference)
            {
                // for active reference selection filtering 
                Element element = _document.GetElement(reference);
                // Only a face can match a top face; edges and other geometry fall through to
                // rejection.
                GeometryObject geomObject = element.GetGeometryObjectFromReference(reference);
                Face face = geomObject as Face;
                bool isValidFace = face != null;
                if (isValidFace)
                {
                    HostObject host = element as HostObject;
                    bool itsExternalWall = host != null;
                    if (itsExternalWall)
                    {
                        // Top faces are matched by stable representation string, so the check
                        // compares text rather than Reference objects.
                        string stableRepresentation = reference.ConvertToStableRepresentation(_document);
                        List<string> stableRepresentations = HostObjectUtils.GetTopFaces(host)
                            .Select(Selector)
                            .ToList();
                        bool isSameSelection = stableRepresentations.Contains(stableRepresentation);
                        if (isSameSelection)
                        {
                            HandlingDataFromSelection(reference, _isNewSolidLeftSide);
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Edge-mode preview. It asks the highlighted loop for points between the first picked
    /// reference and the cursor, builds a ramp solid from the first two of those points, and shows
    /// it. Any exception is swallowed, which leaves the previous preview in place.
    /// </summary>
    private void HandlingOtherModelSelection(Reference reference)
    {
        try
        {
            XYZ pointOnHost = reference.GlobalPoint;
            // A true result means the cursor is within one unit of the last point in plan. Nothing
            // is redrawn, and _pointOnHost keeps its older value.
            bool itsRequired = CheckLengthBetweenReferences(pointOnHost);
            if (itsRequired)
            {
                return;
            }
            // Stored before the geometry work, so a later failure still moves the spacing
            // reference to this point.
            _pointOnHost = pointOnHost;
            _tempDataFromSelection = _dataDepartmentExecutor
                .ReceiveDataFromSelection().HighlightedLoop.GetPointsOnCurves(
                    _dataDepartmentExecutor
                        .ReceiveDataFromSelection().FirstReference.GlobalPoint, pointOnHost);
            EnvRampSolid evenEnvRampSolid =
                new EnvRampSolid(_document, _tempDataFromSelection.Points[0], _tempDataFromSelection.Points[1]);
            // The vectors are copied into the temp data even if the contour turns out null and no
            // solid is drawn.
            _tempDataFromSelection.EdgeVector = evenEnvRampSolid.EdgeVector;
            _tempDataFromSelection.ToCenterVector = evenEnvRampSolid.ToCenterNormalizedVector;
            bool isOtherSolidValid = evenEnvRampSolid.SolidContour != null;
            if (isOtherSolidValid)
            {
                Solid otherSolid = null;

                // Extrudes the contour straight up the global Z axis by the solid's own extrusion
                // distance.
                otherSolid = GeometryCreationUtilities.CreateExtrusionGeometry(
                    new List<CurveLoop>() { evenEnvRampSolid.SolidContour },
                    XYZ.BasisZ,
                    evenEnvRampSolid.ExtrusionDistance);

                bool otherSolidIsCompleted = otherSolid != null;
                if (otherSolidIsCompleted)
                {
                    // Creating or reshaping the DirectShape changes the model, so each accepted
                    // cursor move runs in its own transaction.
                    using (Transaction transaction = new Transaction(_document))
                    {
                        transaction.Start(Constants.Res_ManipulateRampCreation);
                        bool needToCreateDs = _directShapeOfLiveDrawing == null;
                        if (needToCreateDs)
                        {
                            _directShapeOfLiveDrawing = DirectShape.CreateElement(_document,
                                new ElementId(BuiltInCategory.OST_GenericModel));
                            InterfaceUtils.SetLineStyleForDSElement(_document, _directShapeOfLiveDrawing);
                        }
                        _directShapeOfLiveDrawing.SetShape(new GeometryObject[] { otherSolid });
                        transaction.Commit();
                        // Recorded only after the commit, so the temp data points to the shape
                        // only once it holds this solid.
                        _tempDataFromSelection.DirectShape = _directShapeOfLiveDrawing;
                        _tempDataFromSelection.EnvRampSolid = evenEnvRampSolid;
                    }
                }
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }
    /// <summary>
    /// Face-mode preview. It records the cursor point in the temp data, lets the provider's
    /// selection data rebuild its solid data from those points, then extrudes and shows the
    /// resulting contour. It relies on _tempDataFromSelection having been set; otherwise the
    /// exception is caught and nothing changes.
    /// </summary>
    private void HandlingDataFromSelection(Reference reference, bool isLeftSideFirstSol)
    {
        try
        {
            XYZ pointOnHost = reference.GlobalPoint;
            if (pointOnHost != null)
            {
                bool itsRequired = CheckLengthBetweenReferences(pointOnHost);
                if (itsRequired)
                {
                    return;
                }
                _pointOnHost = pointOnHost;
                // Example: with Points [A, B], the first accepted point gives [A, B, P1], and a
                // later point P2 gives [A, B, P2].
                bool isFirstTempPoint = _isFirstPointAdding;
                if (isFirstTempPoint)
                {
                    _tempDataFromSelection.Points.Add(pointOnHost);
                }
                else
                {
                    _tempDataFromSelection.Points[_tempDataFromSelection.Points.Count - 1] = pointOnHost;
                }

                bool additionalFilteringRequired = _dataDepartmentExecutor.ReceiveDataFromSelection() != null;
                if (additionalFilteringRequired)
                {
                    _dataDepartmentExecutor.ReceiveDataFromSelection()
                        .UpdateDirectShapeSolidData(_document, _tempDataFromSelection.Points,
                            isLeftSideFirstSol, _tempDataFromSelection.IsFirstLeft, _isFirstPointAdding);
                    // The flag flips only after UpdateDirectShapeSolidData has received it as
                    // true, so that call can tell the first pass from later ones.
                    bool isFirstPassOnForPoints = _isFirstPointAdding;
                    if (isFirstPassOnForPoints)
                    {
                        _isFirstPointAdding = false;
                    }
                    CurveLoop outerContourOfSelectedLine = _dataDepartmentExecutor.ReceiveDataFromSelection()
                        .DirectShapeSolidData.SolidContour;
                    bool solidDataCreated = outerContourOfSelectedLine != null;
                    if (solidDataCreated)
                    {
                        Solid solidLongLoop = null;

                        // Uses the extrusion distance held in the provider's solid data, not one
                        // from an EnvRampSolid built here.
                        solidLongLoop = GeometryCreationUtilities.CreateExtrusionGeometry(
                            new List<CurveLoop>() { outerContourOfSelectedLine },
                            XYZ.BasisZ,
                            _dataDepartmentExecutor.ReceiveDataFromSelection().DirectShapeSolidData
                                .ExtrusionDistance);

                        bool solidIsCompleted = solidLongLoop != null;
                        if (solidIsCompleted)
                        {
                            using (Transaction transaction = new Transaction(_document))
                            {
                                transaction.Start(Constants.Res_ManipulateRampCreation);
                                bool needToCreateDs = _directShapeOfLiveDrawing == null;
                                if (needToCreateDs)
                                {
                                    _directShapeOfLiveDrawing = DirectShape.CreateElement(_document,
                                        new ElementId(BuiltInCategory.OST_GenericModel));
                                    InterfaceUtils.SetLineStyleForDSElement(_document, _directShapeOfLiveDrawing);
                                }
                                _directShapeOfLiveDrawing.SetShape(new GeometryObject[] { solidLongLoop });
                                transaction.Commit();
                            }
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }
    /// <summary>
    /// Returns true when the two points are less than one unit apart in plan; heights are ignored.
    /// Example: previous (0,0,5) and new (0.3,0.4,2) are 0.5 apart, so the new point is skipped,
    /// while (0.6,0.8,2) is exactly 1 apart and is accepted. With no previous point it returns
    /// false.
    /// </summary>
    private bool CheckLengthBetweenReferences(XYZ pointOnHost)
    {
        bool hadPreviousPoint = _pointOnHost != null;
        bool result = hadPreviousPoint && RemovedZ(_pointOnHost).DistanceTo(RemovedZ(pointOnHost)) < 1;
        return result;
    }
    /// <summary>
    /// Projects the point onto the XY plane. A null point is treated as the origin.
    /// </summary>
    private XYZ RemovedZ(XYZ g)
    {
        bool isInvalidPoint = g == null;
        if (isInvalidPoint)
        {
            g = new XYZ();
        }
        XYZ xyzXy = new XYZ(g.X, g.Y, 0);
        return xyzXy;
    }

    /// <summary>
    /// Pairs each face with the stable representation of each of its edges, then keeps the first
    /// pair for each distinct edge string. An edge shared by two faces is therefore listed under
    /// whichever face came first.
    /// </summary>
    public static List<(Face face, string)> GroupFacesByStableId(Document doc, List<Face> faces)
    {
        List<(Face face, string)> hostFaces = null;
        foreach (Face face in faces)
        {
            foreach (EdgeArray edgeLoop in face.EdgeLoops)
            {
                foreach (Edge edge in edgeLoop)
                {
                    bool hostFacesNotExist = hostFaces == null;
                    if (hostFacesNotExist)
                    {
                        hostFaces = new List<(Face face, string)>();
                    }
                    hostFaces.Add((face, edge.Reference.ConvertToStableRepresentation(doc)));
                }
            }
        }
        hostFaces = hostFaces
            .GroupBy(x => x.Item2)
            .Select(x => x.First())
            .ToList();
        return hostFaces;
    }

    public bool GetAnyMode()
    {
        return _filteringFloorsAndStairs;
    }
    /// <summary>
    /// Turning any of the three modes on clears the other two; turning one off changes only its own
    /// flag.
    /// </summary>
    public void SetAnyMode(bool value)
    {
        _filteringFloorsAndStairs = value;
        bool isTrue = _filteringFloorsAndStairs;
        if (isTrue)
        {
            _filteringCeilings = false;
            _filteringNotFirstSelectedElement = false;
        }
    }
    public bool GetEdgeMode()
    {
        return _filteringCeilings;
    }
    public void SetEdgeMode(bool value)
    {
        _filteringCeilings = value;
        bool isTrue = _filteringCeilings;
        if (isTrue)
        {
            _filteringFloorsAndStairs = false;
            _filteringNotFirstSelectedElement = false;
        }
    }
    public bool GetFaceMode()
    {
        return _filteringNotFirstSelectedElement;
    }
    public void SetFaceMode(bool value)
    {
        _filteringNotFirstSelectedElement = value;
        bool isTrue = _filteringNotFirstSelectedElement;
        if (isTrue)
        {
            _filteringFloorsAndStairs = false;
            _filteringCeilings = false;
        }
    }
    public Document Doc => _document;
    public TempDataFromSelection GetTempData()
    {
        return _tempDataFromSelection;
    }
    /// <summary>
    /// Replaces the working data that both preview paths write into. Face mode needs this, or an
    /// earlier edge-mode move, before it can record points.
    /// </summary>
    public void SetTempData(TempDataFromSelection tempDataFromSelection)
    {
        _tempDataFromSelection = tempDataFromSelection;
    }
    public bool GetSnapToCorners()
    {
        return _isNewSolidLeftSide;
    }
    public void SetSnapToCorners(bool value)
    {
        _isNewSolidLeftSide = value;
    }
    public bool GetFirstPointFlag()
    {
        return _isFirstPointAdding;
    }
    /// <summary>
    /// Setting this back to true makes the next face-mode point append instead of overwrite.
    /// </summary>
    public void SetFirstPointFlag(bool value)
    {
        _isFirstPointAdding = value;
    }
    /// <summary>
    /// Key used in AllowReference to match a reference against the host's top faces.
    /// </summary>
    private string Selector(Reference reference)
    {
        return reference.ConvertToStableRepresentation(_document);
    }
}
