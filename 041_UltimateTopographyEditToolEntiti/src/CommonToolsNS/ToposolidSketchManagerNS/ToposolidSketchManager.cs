/*
 * Edits the boundary sketch of a Revit toposolid or floor by deleting, adding and redrawing its
 * curve elements. An Init overload must run first, because it sets the document and sketch that
 * every other method uses. Each public edit opens a SketchEditScope on the sketch and makes its
 * changes inside transactions that share a failure preprocessor. The scope is then committed
 * through that same preprocessor. The outline can also be swapped for an enlarged bounding
 * rectangle, so that curves are added and removed against it, and then restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchManagerNS;

internal class ToposolidSketchManager : IToposolidSketchManager
{
    private readonly IRectangleCreator _rectangleCreator;
    private Document _doc;
    private Sketch _sketch;
    /// <summary>
    /// Resolved only in Init(Toposolid), and attached to every transaction and edit-scope commit
    /// below.
    /// </summary>
    private IToposolidFailurePreProcessor _toposolidFailurePreProcessor;

    public ToposolidSketchManager(IRectangleCreator rectangleCreator)
    {
        _rectangleCreator = rectangleCreator;
    }

    public void Init(Toposolid toposolid)
    {
        if (toposolid == null)
        {
            return;
        }

        _doc = toposolid.Document;
        _toposolidFailurePreProcessor = IoCContainer.ResolveMain<IToposolidFailurePreProcessor>();
        _sketch = _doc.GetElement(toposolid.SketchId) as Sketch;
    }

    /// <summary>
    /// The Z of the sketch plane's origin, used as the target height for new and parked curves.
    /// </summary>
    private double CalculateElevation()
    {
        return _sketch.SketchPlane.GetPlane().Origin.Z;
    }
    #region Floor
    public void Init(Floor toposolid)
    {
        if (toposolid == null)
        {
            return;
        }

        _doc = toposolid.Document;
        _sketch = _doc.GetElement(toposolid.SketchId) as Sketch;
    }
    /// <summary>
    /// Does nothing when both lists are empty. Otherwise, within one edit scope, deletions run
    /// first in their own transactions. The additions follow in a transaction that regenerates the
    /// document before creating curves.
    /// </summary>
    public void ModifySketch(IList<ElementId> idsToDelete, IList<Curve> curvesToAdd)
    {
        if (!idsToDelete.Any() && !curvesToAdd.Any())
        {
            return;
        }

        using (var editScope = new SketchEditScope(_doc, "EditSketch"))
        {
            editScope.Start(_sketch.Id);
            if (idsToDelete.Any())
            {
                DeleteIds(idsToDelete);
            }

            using (var transaction = new Transaction(_doc, "CreateNewSketchCurves"))
            {
                _toposolidFailurePreProcessor.Set(transaction);
                transaction.Start();
                _doc.Regenerate();
                CreateNewCurveElements(curvesToAdd);
                transaction.Commit();
            }
            editScope.Commit(_toposolidFailurePreProcessor);
        }
    }

    /// <summary>
    /// Drops ids that don't resolve, stale elements and non-curve elements, so the result may be
    /// empty.
    /// </summary>
    private IList<CurveElement> GetAllValidCurveElements()
    {
        return _sketch.GetAllElements().Select(_doc.GetElement).Where(x => x != null && x.IsValidObject).Where(x => x is CurveElement).Cast<CurveElement>().ToList();
    }
    /// <summary>
    /// Ids that aren't CurveElements are ignored. Off-axis lines are moved out of the sketch first,
    /// then every resolved element is deleted in one transaction.
    /// </summary>
    private void DeleteIds(IList<ElementId> idsToDelete)
    {
        var idsToDeleteElements = idsToDelete.Select(_doc.GetElement).Where(x => x is CurveElement).Cast<CurveElement>().ToList();
        var onAxisElements = idsToDeleteElements.Where(x => !IsSlightlyOfAxis(x)).ToList();
        var slightlyOfAxisElements = idsToDeleteElements.Except(onAxisElements).ToList();
        FixSlightlyOfAxisElements(slightlyOfAxisElements);
        DeleteElements(idsToDeleteElements);
    }

    /// <summary>
    /// Each element becomes a unit line along +Y at the sketch elevation, placed 16 beyond the
    /// largest X of all sketch points and a further 10 per element. For example, a max X of 100
    /// puts the first at X=116 and the second at X=126. With no curves the first sits at X=0.
    /// </summary>
    private void FixSlightlyOfAxisElements(List<CurveElement> invalidElements)
    {
        var allElements = GetAllValidCurveElements();
        var xCoordinateExternalLine = allElements.Any() ? allElements.Select(s => s.GeometryCurve.Tessellate()).SelectMany(s=>s).Max(s => s.X) + 16 : 0;
        var elevation = CalculateElevation();

        using (var transaction = new Transaction(_doc))
        {
            transaction.Start("FixElements");
            for (int i = 0; i < invalidElements.Count; i++)
            {
                var invalidElement = invalidElements[i];
                var startPoint = new XYZ(xCoordinateExternalLine + 10*i, 0, elevation);
                var line = Line.CreateBound(startPoint, startPoint + XYZ.BasisY);
                invalidElement.SetGeometryCurve(line, true);
            }

            transaction.Commit();
        }
    }

    private void DeleteElements(List<CurveElement> curveElements)
    {
        if (!curveElements.Any())
        {
            return;
        }

        using var transaction = new Transaction(_doc);
        transaction.Start("DeleteElements");
        _doc.Delete(curveElements.Select(s => s.Id).ToList());
        transaction.Commit();
    }
    /// <summary>
    /// True only for a Line whose plan direction lies more than 0.1° from the nearest of eight
    /// directions 45° apart. Non-line curves give false.
    /// </summary>
    private bool IsSlightlyOfAxis(CurveElement slightlyOfAxisElement)
    {
        if (slightlyOfAxisElement.GeometryCurve is not Line line)
        {
            return false;
        }

        var axiss = new List<XYZ>()
        { 
            XYZ.BasisX,
            XYZ.BasisX.Negate(),
            XYZ.BasisY,
            XYZ.BasisY.Negate(),
            new XYZ(1, 1, 0).Normalize(),
            new XYZ(-1, 1, 0).Normalize(),
            new XYZ(-1, -1, 0).Normalize(),
            new XYZ(1, -1, 0).Normalize()
        };
        // Because GetMinAngleBetween is unsigned, the chosen axis is at most 22.5° away.
        var axis = axiss.OrderBy(axis => GetMinAngleBetween(axis, line.Direction)).FirstOrDefault();
        // AngleOnPlaneTo returns radians in [0, 2π); the value is converted to degrees in
        // (-180, 180]. The 45, 0.1 and 89 limits below are compared against that value.
        var angleInDegree = line.Direction.AngleOnPlaneTo(axis, XYZ.BasisZ) * 180 / Math.PI;
        if (angleInDegree > 180)
        {
            angleInDegree -= 360;
        }

        if (angleInDegree > 45)
        {
            angleInDegree -= 90;
        }

        // Example: a direction 10° counterclockwise of +X picks +X and measures 350°, which
        // normalizes to -10, so the method returns true. A 0.05° deviation returns false.
        if (Math.Abs(angleInDegree) > 0.1)
        {
            return Math.Abs(angleInDegree) is < 89 and > 0;
        }

        return false;
    }

    /// <summary>
    /// AngleOnPlaneTo measures counterclockwise, so the two calls give a and 2π−a. The smaller is
    /// the unsigned angle between the XY projections.
    /// </summary>
    private double GetMinAngleBetween(XYZ axis, XYZ lineDirection)
    {
        return Math.Min(Math.Abs(axis.AngleOnPlaneTo(lineDirection, XYZ.BasisZ)),
            Math.Abs(lineDirection.AngleOnPlaneTo(axis, XYZ.BasisZ)));
    }
    /// <summary>
    /// Only the elements just created are deleted again, so the other curves remain. Each step is a
    /// separately committed sketch edit.
    /// </summary>
    public void AddAndRemove(IList<Curve> circles)
    {
        var ids = AddCurves(circles);
        DeleteSketchCurvesById(ids);
    }

    /// <summary>
    /// Geometry is read before deletion and redrawn as new model curves in the same transaction.
    /// Ids that aren't curve elements are deleted but not redrawn.
    /// </summary>
    public void RedrawCurves(IList<ElementId> borderIds)
    {
        using var editScope = new SketchEditScope(_doc, "EditSketch");
        editScope.Start(_sketch.Id);

        using (var transaction = new Transaction(_doc, "CreateNewSketchCurves"))
        {
            _toposolidFailurePreProcessor.Set(transaction);
            var curves = GetCurves(borderIds);
            transaction.Start();
            if (borderIds.Any())
            {
                _doc.Delete(borderIds);
            }
            ReCreateCurveElements(curves);
            transaction.Commit();
        }
        editScope.Commit(_toposolidFailurePreProcessor);
    }

    /// <summary>
    /// Keeps only curves more than 51 from every sketch curve. The R-tree (built with 14) limits
    /// the distance checks to nearby sketch curves.
    /// </summary>
    public IList<Curve> GetInsideCurves(IList<Curve> curves)
    {
        var validCurveElements = GetAllValidCurveElements();
        var rTree = _rectangleCreator.GetTree(validCurveElements.Select(s => s.GeometryCurve).ToList(), 14);
        return curves.Where(x => IsFarFromEnd(x, rTree)).ToList();
    }

    /// <summary>
    /// Replaces the outline with a rectangle around all curve points, grown by value on each side.
    /// It then adds and removes the circles, and finally deletes everything and restores the saved
    /// geometry. If the sketch has no points, nothing changes.
    /// </summary>
    public void AddAndRemoveCirclesWithSkecthExtension(double value, IList<Curve> circles)
    {
        var validCurveElements = GetAllValidCurveElements();
        var startState = validCurveElements.Select(s => s.GeometryCurve).ToList();
        var allPoints = validCurveElements.Select(s => s.GeometryCurve.Tessellate()).SelectMany(s => s).ToList();
        if (!allPoints.Any())
        {
            return;
        }
        var elevation = allPoints.FirstOrDefault().Z;
        // Example: points spanning X 0..100 and Y 0..50 with value 10 give corners (-10,-10) and
        // (110,60), at the first point's Z.
        var minX = allPoints.Min(x => x.X) - value;  
        var maxX = allPoints.Max(x => x.X) + value;
        var minY = allPoints.Min(x => x.Y) - value;
        var maxY = allPoints.Max(x => x.Y) + value;
        var points = new List<XYZ>
        {
            new(minX, minY, elevation), new(maxX, minY, elevation), new(maxX, maxY, elevation), new(minX, maxY, elevation)
        };
        var secondState = new List<Curve>();
        for (var i = 0; i < points.Count; i++)
        {
            // The last corner links back to the first, closing the loop.
            var numOfSecondPoint = i == points.Count - 1 ? 0 : i + 1;
            secondState.Add(Line.CreateBound(points[i], points[numOfSecondPoint]));
        }
        ModifySketch(validCurveElements.Select(s => s.Id).ToList(),
            secondState);
        AddAndRemove(circles);
        var ids = GetAllValidCurveElements().Select(s => s.Id).ToList();
        ModifySketch(ids, startState);

    }

    /// <summary>
    /// Also true when the search rectangle hits nothing. Distances are checked only at tessellation
    /// points.
    /// </summary>
    private bool IsFarFromEnd(Curve curve, RTree<Curve> rTree)
    {
        var points = curve.Tessellate();
        var rectangle = _rectangleCreator.GetRectangle(curve, 51);
        var result = rTree.Intersects(rectangle).All(x => points.All(y => x.Distance(y) > 51));
        return result;
    }

    /// <summary>
    /// Curves are placed as given, with no shift to the plane's elevation.
    /// </summary>
    private void ReCreateCurveElements(IList<Curve> curves)
    {
        foreach (var curve in curves)
        {
            _doc.Create.NewModelCurve(curve, _sketch.SketchPlane);
        }
    }

    private IList<Curve> GetCurves(IList<ElementId> borderIds)
    {
        var elements = borderIds.Select(_doc.GetElement).Where(x => x is CurveElement).Cast<CurveElement>();
        return elements.Select(s => s.GeometryCurve).ToList();
    }
    private void DeleteSketchCurvesById(IList<ElementId> ids)
    {
        if (!ids.Any())
        {
            return;
        }

        using var editScope = new SketchEditScope(_doc, "EditSketch2");
        editScope.Start(_sketch.Id);
        using (var transaction = new Transaction(_doc, "deleteCurves"))
        {
            _toposolidFailurePreProcessor.Set(transaction);
            transaction.Start();
            _doc.Delete(ids);
            transaction.Commit();
        }
        editScope.Commit(_toposolidFailurePreProcessor);
    }
    /// <summary>
    /// Returns the created ids in input order, which AddAndRemove then deletes.
    /// </summary>
    private IList<ElementId> AddCurves(IList<Curve> circles)
    {
        IList<ElementId> result = null;
        using var editScope = new SketchEditScope(_doc, "EditSketch2");
        editScope.Start(_sketch.Id);
        using (var transaction = new Transaction(_doc, "AddNewCurves"))
        {
            _toposolidFailurePreProcessor.Set(transaction);
            transaction.Start();
            result = CreateNewCurveElements(circles);
            transaction.Commit();
        }
        editScope.Commit(_toposolidFailurePreProcessor);
        return result;
    }
    /// <summary>
    /// Each curve is shifted vertically so its first tessellated point sits at the plane's Z. For
    /// example, a plane at Z=5 and a curve starting at Z=2 give a shift of +3.
    /// </summary>
    private IList<ElementId> CreateNewCurveElements(IList<Curve> curves)
    {
        var result = new List<ElementId>();
        var plane = _sketch.SketchPlane;
        var elevation = CalculateElevation();
        foreach (var curve in curves)
        {
            var xyz = curve.Tessellate().FirstOrDefault();
            var z = xyz == null ? 0 : xyz.Z;
            var curveElevation = elevation - z;
            var transform = Transform.CreateTranslation(XYZ.BasisZ * curveElevation);
            var modelCurve = _doc.Create.NewModelCurve(curve.CreateTransformed(transform), plane);
            result.Add(modelCurve.Id);
        }

        return result;
    }
    #endregion Floor
}
