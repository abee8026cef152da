/*
 * Holds the ramp selection state for one session and manages the temporary model elements that
 * display it. Initialize clears the state and binds the active document, and SetSelection fills
 * the selection data. Only after that can points be added, previewed, adjusted from temporary data
 * or built into a ramp solid. Cursor previews and committed segments are kept in two separate id
 * lists: SetCursorPoint replaces the cursor preview, and Reset removes both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator.Common;
using CurbRampCreator.Entities;
using CurbRampCreator.Main.Selection;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

internal sealed partial class RampSelectionHandler : RampDataProvider
{
    /// <summary>
    /// Null until SetSelection runs. Most public methods read its Points list directly.
    /// </summary>
    private DataFromSelection _dataFromSelection;
    /// <summary>
    /// Ids of the elements AddPoint draws. They survive cursor moves and are cleared only by Reset.
    /// </summary>
    private IList<ElementId> _modelLineElementIds;
    /// <summary>
    /// Ids of the current cursor preview, replaced on each SetCursorPoint.
    /// </summary>
    private IList<ElementId> _pointIds;
    private Document _doc;
    private double _tolerance;

    public void Initialize(UIApplication uiApp)
    {
        _dataFromSelection = null;
        _modelLineElementIds = new List<ElementId>();
        _pointIds = new List<ElementId>();
        _doc = uiApp.ActiveUIDocument.Document;
        _tolerance = uiApp.Application.ShortCurveTolerance * 1.01;
    }
    /// <summary>
    /// The old preview is deleted before the new one is drawn, so only one set of cursor preview
    /// elements exists at a time.
    /// </summary>
    public void SetCursorPoint(XYZ currentSelectionPoint)
    {
        DeletePreviewVisualization();
        _pointIds = DeletePreviewVisualization(currentSelectionPoint);
    }

    /// <summary>
    /// Draws the cursor preview according to the point count. With no points it draws nothing, with
    /// one point it draws one element from that point, and with two or more it draws two elements,
    /// from the first and from the last point. Example: with points [A, B, C], the previews run
    /// from A and from C to the cursor.
    /// </summary>
    private IList<ElementId> DeletePreviewVisualization(XYZ currentSelectionPoint)
    {
        int pointCount = _dataFromSelection.Points.Count;
        bool hasZeroPoints = pointCount == 0;
        IList<ElementId> pointIds;

        if (hasZeroPoints)
        {
            pointIds = new List<ElementId>();
        }
        else
        {
            bool hasOnePoint = pointCount == 1;
            if (!hasOnePoint)
            {
                pointIds = DrawTwoPoints(currentSelectionPoint);
            }
            else
            {
                pointIds = DrawOnePoint(currentSelectionPoint);
            }
        }
        return pointIds;
    }
    private IList<ElementId> DrawTwoPoints(XYZ currentSelectionPoint)
    {
        ElementId id1 = DrawModelPoint(_dataFromSelection.Points[0], currentSelectionPoint);
        ElementId id2 = DrawModelPoint(_dataFromSelection.Points.Last(), currentSelectionPoint);
        IList<ElementId> pointIds = new List<ElementId>() { id1, id2 };
        return pointIds;
    }
    private IList<ElementId> DrawOnePoint(XYZ currentSelectionPoint)
    {
        ElementId elementId = DrawModelPoint(_dataFromSelection.Points[0], currentSelectionPoint);
        IList<ElementId> pointIds = new List<ElementId>() { elementId };
        return pointIds;
    }
    private void DeletePreviewVisualization()
    {
        DeleteModelElements(_pointIds);
    }
    /// <summary>
    /// The first point is only stored. Each later point also draws an element from the current last
    /// point to it before it is appended.
    /// </summary>
    public void AddPoint(XYZ selectionPoint, bool arePointsConnected, double edgeLength, double rampWidth, Curve desiredCurve)
    {
        bool isFirstPointAdding = _dataFromSelection.Points.Count == 0;
        if (isFirstPointAdding)
        {
            _dataFromSelection.Points.Add(selectionPoint);
        }
        else
        {
            AddConsTwoPoint(selectionPoint, arePointsConnected, edgeLength, rampWidth, desiredCurve);
        }
    }
    private void AddConsTwoPoint(XYZ selectionPoint, bool arePointsConnected, double edgeLength, double rampWidth, Curve desiredCurve)
    {
        ElementId id = null;
        // Connected points use the overload that takes edge length, ramp width and curve; other
        // points use the plain two-point form.
        bool isFinalAdding = arePointsConnected;

        if (isFinalAdding)
        {
            id = DrawModelPoint(_dataFromSelection.Points.Last(), selectionPoint, edgeLength, rampWidth, desiredCurve);
        }
        else
        {
            id = DrawModelPoint(_dataFromSelection.Points.Last(), selectionPoint);
        }
        _modelLineElementIds.Add(id);
        _dataFromSelection.Points.Add(selectionPoint);
    }
    public void Reset()
    {
        DeletePreviewVisualization();
        RemovePreviewSelection();
    }

    public DataFromSelection ReceiveDataFromSelection()
    {
        DataFromSelection dataFromSelection = _dataFromSelection;
        return dataFromSelection;
    }
    private void RemovePreviewSelection()
    {
        DeleteModelElements(_modelLineElementIds);
        _modelLineElementIds = new List<ElementId>();
    }
    /// <summary>
    /// An id counts only if it is not InvalidElementId and still resolves to a live element, so ids
    /// of elements already deleted are skipped.
    /// </summary>
    private bool AreElementIdsValid(ElementId id)
    {
        bool valid = !id.Equals(ElementId.InvalidElementId);
        Element element;
        bool isActive;
        if (valid)
        {
            element = _doc.GetElement(id);
            isActive = (element != null) && element.IsValidObject;
        }
        else
        {
            isActive = false;
        }
        return isActive;
    }

    /// <summary>
    /// Filtering first keeps stale ids away from Document.Delete, and an empty result returns
    /// without touching the document. Document.Delete edits the model, so callers need an open
    /// transaction.
    /// </summary>
    private void DeleteModelElements(IList<ElementId> ids)
    {
        List<ElementId> validIds = ids.Where(AreElementIdsValid).ToList();
        bool thereAreNoGoodIds = !CollectionHelper.HasItems(validIds);
        if (thereAreNoGoodIds)
        {
            return;
        }
        _doc.Delete(validIds);
    }
    public void SetSelection(SelectionManager selectionManager, Reference reference)
    {
        _dataFromSelection = selectionManager.GetDataForBuildingRamp(_doc, reference);
    }
    public void BuildRamp()
    {
        // Needs at least two points; the spline follows the highlighted loop between the first
        // two.
        List<Curve> splineCurves = _dataFromSelection.HighlightedLoop.GetSplineBetweenPoints(_dataFromSelection.Points[0], _dataFromSelection.Points[1]);
        BuildTheSolidOfTheFutureEnvRamp(_doc, _dataFromSelection, splineCurves);
    }

    /// <summary>
    /// Builds the ramp contour from the spline, extrudes it upward, and shows it in the selection's
    /// own DirectShape, creating that shape on first use. An extrusion failure is swallowed and
    /// leaves both the model and DirectShapeSolidData untouched.
    /// </summary>
    private void BuildTheSolidOfTheFutureEnvRamp(Document doc, DataFromSelection dataFromSelection, List<Curve> splineCurves)
    {
        EnvRampSolid envRampSolid = new EnvRampSolid(doc, splineCurves, dataFromSelection);
        bool solidContourIsValid = envRampSolid.SolidContour != null;
        if (solidContourIsValid)
        {
            Solid solid = null;
            try
            {
                solid = GeometryCreationUtilities.CreateExtrusionGeometry(
                    new List<CurveLoop>() { envRampSolid.SolidContour },
                    XYZ.BasisZ,
                    envRampSolid.ExtrusionDistance);
            }
            catch (Exception)
            {
            }

            bool solidIsCompleted = solid != null;
            if (solidIsCompleted)
            {
                using (Transaction transaction = new Transaction(doc))
                {
                    transaction.Start(Constants.Res_ManipulateRampCreation);
                    bool needToCreateDs = dataFromSelection.DirectShapeEntity == null;
                    if (needToCreateDs)
                    {
                        dataFromSelection.DirectShapeEntity = DirectShape.CreateElement(doc,
                            new ElementId(BuiltInCategory.OST_GenericModel));
                        InterfaceUtils.SetLineStyleForDSElement(doc, dataFromSelection.DirectShapeEntity);
                    }
                    dataFromSelection.DirectShapeEntity.SetShape(new GeometryObject[] { solid });
                    transaction.Commit();
                    // Stored only after a successful commit, so the solid data matches the shape
                    // that was just set.
                    dataFromSelection.DirectShapeSolidData = envRampSolid;
                }
            }
        }
    }

    public void ApplyTempData(TempDataFromSelection tempSelection)
    {
        // The temp list itself is assigned, not copied, so later edits to the temp points also
        // change these points.
        _dataFromSelection.Points = tempSelection.Points;

        // Example: with four points [A, B, C, D] and IsFirstLeft false, the last two are swapped
        // to give [A, B, D, C]. Any other point count, or IsFirstLeft true, leaves the order as
        // given.
        bool isMultiFaceSelection = _dataFromSelection.Points.Count == 4;
        if (isMultiFaceSelection)
        {
            bool isFirstPointLeft = !_dataFromSelection.IsFirstLeft;
            if (isFirstPointLeft)
            {
                XYZ firstMultiFacePoint = _dataFromSelection.Points[2];
                XYZ secondMultiFacePoint = _dataFromSelection.Points[3];
                
                _dataFromSelection.Points[2] = secondMultiFacePoint;
                _dataFromSelection.Points[3] = firstMultiFacePoint;
            }
        }
    }
}
