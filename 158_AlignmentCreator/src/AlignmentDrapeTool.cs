/*
 * Shows and applies a drape of a plan alignment onto surface meshes. Both public methods sample
 * the trajectory curves (line end points, tessellated arc points), drop each sample vertically
 * through a SurfacePointPlacer and discard samples that miss. They then remove repeats, sort the
 * survivors by distance along the path and thin them with SimplifyPolyline. DrapeOntoSurface only
 * previews: it writes the base vertices and the thinned samples as points into one reused
 * DirectShape inside a transaction. ApplyDrape edits a clone of the edit mode's alignment, turning
 * the thinned samples into vertex points, then rebuilds the clone, records it as a Drape state and
 * hands it back to the edit mode.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Extensions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Document = Autodesk.Revit.DB.Document;
using Transaction = Autodesk.Revit.DB.Transaction;

sealed class AlignmentDrapeTool
{
    private Document document;
    private UIDocument uiDocument;
    private EditMode editMode;

    /// <summary>
    /// Хранит элемент DirectShape, отображающий точки, созданные после отрисовки.
    /// </summary>
    public DirectShape directShape;

    /// <summary>
    /// Цвет точек (маркера) при отрисовке
    /// </summary>
    private Color markerColor = new Color(255, 0, 255);

    /// <summary>
    /// Метод для создания экземпляра класса AlignmentDrapeTool.
    /// </summary>
    /// <param name="document">Активный документ</param>
    /// <param name="editMode">Режим редактирования трассы</param>
    public AlignmentDrapeTool(Document document, EditMode editMode)
    {
        this.document = document;
        // A UIDocument built over the same document supplies the active view and the per-view
        // overrides used when the marker shape is first created.
        this.uiDocument = new UIDocument(document);
        this.editMode = editMode;
    }

    /// <summary>
    /// Метод для отрисовки маркеров по излому трассы в плане
    /// </summary>
    /// <param name="meshes">Список сэмплов поверхности</param>
    /// <param name="offset">Вертикальное смещение точек перед опусканием на поверхность</param>
    /// <param name="angleDelta">Угол излома</param>
    public void DrapeOntoSurface(List<Mesh> meshes, double offset, double angleDelta)
    {
        // Samples are raised by offset before the drop, so offset only sets where the vertical
        // drop starts; the stored Z is the surface elevation found, not that plus offset.
        XYZ upDirection = XYZ.BasisZ * offset;
        var surfacePlacer = new SurfacePointPlacer(this.document, meshes, true);

        // Keeps only samples that hit the meshes: a null elevation skips the point, so the result
        // can hold fewer points than were sampled, or none.
        void AddDropped(ConcurrentBag<XYZ> bag, XYZ point)
        {
            double? elevation = surfacePlacer.DropVertically(point);
            if (elevation.HasValue) bag.Add(new XYZ(point.X, point.Y, elevation.Value));
        }

        ConcurrentBag<XYZ> collectedPoints = new ConcurrentBag<XYZ>();
        // Curves are sampled in parallel, all threads sharing one surfacePlacer; each line adds at
        // most two points and each arc at most one per tessellation point.
        Parallel.ForEach(this.editMode?.GetEnvAlignment().Structure.TrajectoryCurves, curve =>
        {
            if (curve.IsLine)
            {
                // A line gives two samples: its origin and its end point.
                AddDropped(collectedPoints, curve.Line.Origin + upDirection);
                AddDropped(collectedPoints, curve.Line.GetEndPoint(1) + upDirection);
            }
            else
            {
                foreach (XYZ point in curve.Arc.Tessellate())
                {
                    AddDropped(collectedPoints, point + upDirection);
                }
            }
        });

        // Neighboring curves can produce the same sample, so repeats are removed before ordering
        // and simplifying.
        List<XYZ> vertices = AlignmentCreator.Extensions.GeneralExtensions.DistinctXYZ(collectedPoints, 9);
        List<Curve> curves = this.editMode?.GetEnvAlignment().Structure.TrajectoryCurves.Select(p => p.DrawableElement).ToList();
        // Sorting by position along the path gives the simplification a fixed order, since the
        // bag's order varies between runs.
        vertices = vertices.OrderBy(item => PositionAlongPath(curves, item)).ToList();
        // SimplifyPolyline edits vertices in place, dropping interior points whose bend is at most
        // angleDelta; the first and last points always stay.
        this.SimplifyPolyline(vertices, angleDelta);

        ConcurrentBag<XYZ> points = new ConcurrentBag<XYZ>();
        // Base vertex points are dropped separately and added without simplification, so any base
        // vertex that hits the surface is shown even where simplification removed nearby samples.
        Parallel.ForEach(this.editMode?.GetEnvAlignment().Structure.BaseVertexPoints, vertex => { AddDropped(points, vertex.Position + upDirection); });

        foreach (XYZ point in vertices)
        {
            points.Add(point);
        }

        // Each position becomes a Revit Point geometry object; this list is what
        // DirectShapeGeometry.ahj receives below.
        List<GeometryObject> list = new List<GeometryObject>(points.Select(p => (GeometryObject)Point.Create(p)));

        try
        {
            // Создаем транзакцию в активном документе
            using (var transaction = new Transaction(this.document))
            {
                transaction.Start($"Display Marker_ByCreateShape");

                // Если не был инициализирован объект DirectShape, то инициализируем его
                if (this.directShape?.IsValidObject != true)
                {
                    this.directShape = DirectShape.CreateElement(this.document,
                        new ElementId((BuiltInCategory)(-2001012)));
                    this.directShape?.SetPresentationType(true);

                    OverrideGraphicSettings style = new OverrideGraphicSettings();

                    // Если присутствует активное UI представление документа, то берем его переопределения графики
                    if (this.uiDocument?.ActiveGraphicalView?.IsValidObject == true)
                    {
                        // Starting from the view's existing overrides for the shape means only the
                        // projection line color is replaced below.
                        style = this.uiDocument.ActiveGraphicalView.GetElementOverrides(this.directShape.Id);
                    }

                    style.SetProjectionLineColor(this.markerColor);
                    // The colored style is applied to the open views only when the shape is
                    // created; later calls reuse the shape and keep its color.
                    this.uiDocument?.SetOverrideGraphicsOnOpenedViews(this.directShape, style, false);
                }

                // Проверка на то, что если объект был инициализирован
                if (this.directShape != null) DirectShapeGeometry.ahj(this.directShape, list);

                // Creating the shape, setting overrides and writing its geometry all need the open
                // transaction, so they sit between Start and Commit.
                transaction.Commit();
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Метод для вдавливания трассы внутрь поверхности
    /// </summary>
    /// <param name="meshes">Список сэмплов поверхности</param>
    /// <param name="offset">Величина вдавливания на которую должна быть вдавлена трасса относительно поверхности</param>
    /// <param name="angleDelta">Угол излома</param>
    public void ApplyDrape(List<Mesh> meshes, double offset, double angleDelta)
    {
        try
        {
            // Edits go to a clone, so the edit mode's alignment stays unchanged until the clone is
            // stored as bvh at the end.
            EnvAlignment alignment = this.editMode?.GetEnvAlignment()?.Clone();

            var surfacePlacer = new SurfacePointPlacer(this.document, meshes, true);

            void AddDropped(ConcurrentBag<XYZ> bag, XYZ point)
            {
                double? elevation = surfacePlacer.DropVertically(point);
                if (elevation.HasValue) bag.Add(new XYZ(point.X, point.Y, elevation.Value));
            }

            List<VertexPoint> verticesToRemove = new List<VertexPoint>();

            // User vertex points that lie over the surface are collected first and removed
            // afterwards, because changing a collection while foreach enumerates it throws; their
            // drawn elements are queued on the edit mode for deletion.
            foreach (var userVertexPoint in alignment.Structure.UserVertexPoints)
            {
                if (surfacePlacer.DropVertically(userVertexPoint.Position).HasValue)
                {
                    verticesToRemove.Add(userVertexPoint);
                }
            }

            if (verticesToRemove.Any())
            {
                if (alignment != null) alignment.Structure?.RemoveVertexPoints(verticesToRemove);
                this.editMode?.ElementsForRemoving?.AddRange(verticesToRemove.Select(p => p.DrawableElement));
            }

            // Base vertices over the surface are set to the surface elevation plus offset; those
            // that miss keep their current elevation.
            foreach (var vertex in alignment.Structure.BaseVertexPoints)
            {
                var elevation = surfacePlacer.DropVertically(vertex.Position);
                if (elevation != null)
                    vertex.SetElevation((double)elevation + offset);
            }

            ConcurrentBag<XYZ> points = new ConcurrentBag<XYZ>();
            Parallel.ForEach(this.editMode?.GetEnvAlignment().Structure.TrajectoryCurves, curve =>
            {
                if (curve.IsLine)
                {
                    // Samples are raised one unit above the trajectory for the drop, and offset is
                    // added only after the drop, below.
                    AddDropped(points, curve.Line.Origin + XYZ.BasisZ);
                    AddDropped(points, curve.Line.GetEndPoint(1) + XYZ.BasisZ);
                }
                else
                {
                    foreach (XYZ point in curve.Arc.Tessellate())
                    {
                        AddDropped(points, point + XYZ.BasisZ);
                    }
                }
            });

            // Offset is added after repeats are removed, the same way base vertices got it: a
            // surface hit at elevation 100 with offset -2 gives 98.
            List<XYZ> drapedPoints = AlignmentCreator.Extensions.GeneralExtensions.DistinctXYZ(points, 9)
                .Select(p => p + XYZ.BasisZ * offset)
                .ToList();

            List<Curve> curves = this.editMode?.GetEnvAlignment().Structure.TrajectoryCurves.Select(p => p.DrawableElement)
                .ToList();
            // Sorted by PositionAlongPath as in DrapeOntoSurface, so SimplifyPolyline compares
            // points that are neighbors along the path.
            drapedPoints = drapedPoints.OrderBy(item => PositionAlongPath(curves, item)).ToList();
            this.SimplifyPolyline(drapedPoints, angleDelta);

            foreach (XYZ thisPoint in drapedPoints)
            {
                try
                {
                    // Each kept point becomes a vertex at its station on the clone; points with no
                    // station are skipped, and an exception on one point moves on to the next.
                    alignment.Structure.GetStationByPoint(thisPoint, out var station);

                    if (station == null)
                        continue;

                    var newVertexPoint = alignment.Structure?.AddVertexPoint(station, thisPoint, null, true);
                    // The new vertex gets a drawn element through the styler only when
                    // AddVertexPoint returned one.
                    if (newVertexPoint != null)
                        this.editMode?._styler?.CreateUserVertexPoint(newVertexPoint);
                }
                catch (Exception)
                {
                }
            }

            // The clone is rebuilt after all vertex changes and before it is recorded as a Drape
            // state and handed to the edit mode as bvh.
            alignment?.Structure?.RebuildAlignment();

            AlignmentStatesManager.Add(document, new AlignmentState(alignment, AlignmentGeometryOperations.Drape));
            this.editMode.bvh = alignment;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Returns the distance along the chained curves to the point's projection on the nearest
    /// curve: lengths of earlier curves plus the normalized parameter times that curve's length.
    /// Example: lengths 10 and 5, nearest hit on the second at 0.4, gives 10 + 0.4 × 5 = 12. A tie
    /// keeps the earlier curve, and a point projecting onto no curve gets 0.
    /// </summary>
    private static double PositionAlongPath(List<Curve> curves, XYZ point)
    {
        double start = 0, position = 0, nearest = double.MaxValue;
        foreach (Curve curve in curves)
        {
            IntersectionResult result = curve.Project(point);
            if (result != null && result.Distance < nearest)
            {
                nearest = result.Distance;
                position = start + curve.ComputeNormalizedParameter(result.Parameter) * curve.Length;
            }
            start += curve.Length;
        }
        return position;
    }

    /// <summary>
    /// Метод для удаления координат, которые содержат угол излома,
    /// не превышающий заданный порог, создавая сглаживающий эффект.
    /// </summary>
    /// <param name="points">Список координат</param>
    /// <param name="angleDelta">Угол излома</param>
    public void SimplifyPolyline(List<XYZ> points, double angleDelta)
    {
        // Walking backward lets RemoveAt(c) leave every index below c intact, and the next step
        // compares c-1 with the point that now follows it; with fewer than three points the loop
        // does not run.
        for (int c = points.Count - 2; c >= 1; c--)
        {
            XYZ d = points[c].Subtract(points[c - 1]).Normalize();
            XYZ e = points[c + 1].Subtract(points[c]).Normalize();

            // i and l are horizontal perpendiculars; by the triple product, m = d.Z·d − Z, a
            // vector normal to d within d's vertical plane, and o is built from e the same way.
            XYZ i = XYZ.BasisZ.CrossProduct(d);
            XYZ l = XYZ.BasisZ.CrossProduct(e);

            XYZ m = i.CrossProduct(d);
            XYZ o = l.CrossProduct(e);

            // p is the bend in radians. Example: d = (1,0,0) gives m = (0,0,−1); e rising at 45°
            // gives o = (0.5,0,−0.5), so p is 45° and the point is removed when angleDelta is at
            // least that.
            double p = m.AngleTo(o);
            if (p <= angleDelta)
            {
                points.RemoveAt(c);
            }
        }
    }
}
