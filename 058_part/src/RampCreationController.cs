/*
 * Keeps the state of one ramp-picking session in the Revit document: the DataFromSelection from
 * SetSelection, its picked points, and the ids of temporary marker elements. Initialize must run
 * first to reset the marker lists and capture the document, and SetSelection must run before
 * AddPoint, UpdatePreview, ApplyTempData or CreateRampFromSpline, which all read
 * _dataFromSelection. UpdatePreview swaps in new preview markers on each call, AddPoint records
 * points and keeps a marker per segment, and ClearTempPoints deletes both kinds.
 * CreateRampFromSpline extrudes the ramp between the first two points into a DirectShape held by
 * the selection data, reusing it when one already exists.
 */
using Autodesk.Revit.UI;
using CurbRampCreator.Entities;
using CurbRampCreator.Main.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using CurbRampCreator.Common;

internal sealed partial class RampCreationController : DataStore
{
    /// <summary>
    /// Null until SetSelection runs, and Initialize sets it back to null.
    /// </summary>
    private DataFromSelection _dataFromSelection = null;
    /// <summary>
    /// Markers for the current cursor preview, deleted and replaced on every UpdatePreview.
    /// </summary>
    private IList<ElementId> _prePreviewTempPoints = null;
    /// <summary>
    /// Markers for segments between picked points, kept until ClearTempPoints.
    /// </summary>
    private IList<ElementId> _prevTempPoints = null;
    private Document _document = null;
    private double _delta = 0;

    public RampCreationController()
    {
    }

    public void Initialize(UIApplication uiApp)
    {
        _dataFromSelection = null;
        _prePreviewTempPoints = new List<ElementId>();
        _prevTempPoints = new List<ElementId>();
        _document = uiApp.ActiveUIDocument.Document;
        // One percent above the application's short curve tolerance, so a tolerance of 0.002 gives
        // 0.00202.
        _delta = uiApp.Application.ShortCurveTolerance * 1.01;
    }

    /// <summary>
    /// Deletes the previous preview markers before creating new ones, so at most one preview set
    /// exists; the caller must hold an open transaction, as SelectionFilter.AddTempPoints does.
    /// </summary>
    public void UpdatePreview(XYZ point)
    {
        RemovePrevPreviewTempPoints();

        _prePreviewTempPoints = GetTempPointsByPoint(point);
    }

    /// <summary>
    /// Chooses by point count: none gives no markers, one gives a marker from that point to the
    /// cursor, and two or more give markers from the first and the last point, so picked A, B, C
    /// previews from A and from C.
    /// </summary>
    private IList<ElementId> GetTempPointsByPoint(XYZ point)
    {
        IList<ElementId> result;
        var pointsCount = _dataFromSelection.Points.Count;
        if (pointsCount == 0)
        {
            result = new List<ElementId>();
        }
        else if (pointsCount == 1)
        {
            result = GetTempPointsByCountOne(point);
        }
        else
        {
            result = GetTempPointsByCountTwo(point);
        }

        return result;
    }

    private IList<ElementId> GetTempPointsByCountTwo(XYZ point)
    {
        var tFirstPoint = CreateTempPoint(_dataFromSelection.Points[0], point);
        var tLastPoint = CreateTempPoint(_dataFromSelection.Points.Last(), point);

        IList<ElementId> result = new List<ElementId>
        {
            tFirstPoint,
            tLastPoint
        };

        return result;
    }

    private IList<ElementId> GetTempPointsByCountOne(XYZ point)
    {
        var tempPoint = CreateTempPoint(_dataFromSelection.Points[0], point);

        IList<ElementId> result = new List<ElementId>
        {
            tempPoint
        };

        return result;
    }

    private void RemovePrevPreviewTempPoints()
    {
        RemoveExistingObjectsFromDocument(_prePreviewTempPoints);
    }

    /// <summary>
    /// The first point is only stored; each later point also gets a marker from the previous last
    /// point, made by CreateTempPointPlus with the step values and curve when b is true.
    /// </summary>
    public void AddPoint(XYZ point, bool b, double doubleOneStep, double doubleTwoStep, global::Autodesk.Revit.DB.Curve curve)
    {
        if (_dataFromSelection.Points.Count == 0)
        {
            _dataFromSelection.Points.Add(point);
        }
        else
        {
            CreateNextPointSelectionProcess(point, b, doubleOneStep, doubleTwoStep, curve);
        }
    }

    private void CreateNextPointSelectionProcess(XYZ point, bool b, double doubleOneStep, double doubleTwoStep, global::Autodesk.Revit.DB.Curve curve)
    {
        ElementId tempPointElemId = null;
        if (b)
        {
            tempPointElemId = CreateTempPointPlus(_dataFromSelection.Points.Last(), point, doubleOneStep, doubleTwoStep, curve);
        }
        else
        {
            tempPointElemId = CreateTempPoint(_dataFromSelection.Points.Last(), point);
        }
        // The marker is built from Points.Last() before the new point is appended; appending first
        // would make it start at the new point itself.
        _prevTempPoints.Add(tempPointElemId);
        _dataFromSelection.Points.Add(point);
    }

    public void ClearTempPoints()
    {
        RemovePrevPreviewTempPoints();
        RemovePrevTempPoints();
    }

    public DataFromSelection GetSelectionData()
    {
        return _dataFromSelection;
    }

    /// <summary>
    /// The list is replaced so deleted ids are not retried; the preview list is not reset, and its
    /// stale ids are skipped by the existence check.
    /// </summary>
    private void RemovePrevTempPoints()
    {
        RemoveExistingObjectsFromDocument(_prevTempPoints);
        _prevTempPoints = new List<ElementId>();
    }

    /// <summary>
    /// True only for an id other than InvalidElementId whose element is still found and still
    /// valid.
    /// </summary>
    private bool IsObjectExistsInDocument(ElementId elId)
    {
        var isExists = !elId.Equals(ElementId.InvalidElementId);

        var element = isExists && _document.GetElement(elId) is Element el && el.IsValidObject;

        return element;
    }

    /// <summary>
    /// Filters out ids whose elements are gone and skips Delete when nothing remains.
    /// </summary>
    private void RemoveExistingObjectsFromDocument(IList<ElementId> elIds)
    {
        var existingIds = elIds.Where(IsObjectExistsInDocument).ToList();
        if (!existingIds.Any()) return;
        _document.Delete(existingIds);
    }

    public void SetSelection(SelectionManager selMng, Reference reference)
    {
        _dataFromSelection = selMng.GetDataForBuildingRamp(_document, reference);
    }

    public void CreateRampFromSpline()
    {
        // Needs at least two picked points.
        var splines = _dataFromSelection.HighlightedLoop.GetSplineBetweenPoints(_dataFromSelection.Points[0],_dataFromSelection.Points[1] );
        BuildRampDSElement(_document, _dataFromSelection, splines);
    }

    /// <summary>
    /// Does nothing when the contour is null; an extrusion failure is caught and leaves solid null,
    /// so no transaction is opened and DirectShapeSolidData stays unchanged.
    /// </summary>
    private void BuildRampDSElement(Document doc, DataFromSelection data, List<global::Autodesk.Revit.DB.Curve> splines)
    {
        var rampSolidData = new EnvRampSolid(doc, splines, data);

        if (!(rampSolidData.SolidContour is null))
        {
            Solid solid = null;
            try
            {
                solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { rampSolidData.SolidContour }, XYZ.BasisZ, rampSolidData.ExtrusionDistance);
            }
            catch (Exception)
            { }

            if (!(solid is null))
            {
                using (var tr = new Transaction(doc))
                {
                    tr.Start(ResourceStringDecoder.Lookup(-1529790323));
                    if (data.DirectShapeEntity is null)
                    {
                        // Created once as a generic model and reused, so repeated builds replace
                        // the shape instead of adding elements.
                        data.DirectShapeEntity = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                        InterfaceUtils.SetLineStyleForDSElement(doc, data.DirectShapeEntity);
                    }
                    data.DirectShapeEntity.SetShape(new GeometryObject[] { solid });
                    tr.Commit();
                }

                data.DirectShapeSolidData = rampSolidData;
            }
        }
    }

    /// <summary>
    /// Assigns the temporary points list itself rather than copying its items.
    /// </summary>
    public void ApplyTempData(TempDataFromSelection dataFromSelection)
    {
        _dataFromSelection.Points = dataFromSelection.Points;

        if (_dataFromSelection.Points.Count == 4)
        {
            // With four points and IsFirstLeft false, [P0, P1, P2, P3] becomes [P0, P1, P3, P2].
            if (!(bool)_dataFromSelection.IsFirstLeft)
            {
                var temp2 = _dataFromSelection.Points[2];
                var temp3 = _dataFromSelection.Points[3];
                _dataFromSelection.Points[2] = temp3;
                _dataFromSelection.Points[3] = temp2;
            }
        }
    }
}
