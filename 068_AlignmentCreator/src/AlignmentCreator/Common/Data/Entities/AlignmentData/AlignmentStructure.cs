/*
 * Keeps an alignment as linked lists: plan control points, the trajectory curves between them, two
 * base vertex points per control point, user vertex points that carry elevations, an unrolled
 * vertical profile whose X runs along the path and whose Z is the elevation, and segments cut
 * between vertex points. Each constructor derives trajectory curves from its input, then control
 * points and base vertex points, and ends in RebuildAlignment. RebuildAlignment runs a fixed
 * chain: trajectory curves from control points, vertex stations, profile and 3D presentation
 * curves, segments, control lines and guides. Editing methods change control or vertex points and
 * then rebuild.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using AlignmentCreator.Geometry.Curves;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using VertexPoint = AlignmentCreator.Common.Modes.EditMode.Data.Profile.VertexPoint;
using TrajectoryCurve = AlignmentCreator.Common.Modes.EditMode.Data.Trajectory.TrajectoryCurve;
using AlignmentCreator.Common.Data.Enums;

namespace AlignmentCreator.Common.Data.Entities.AlignmentData
{
    /// <summary>
    /// Класс представляющий все элементы трассы: контрольные точки, контрольные линии, базовые вершинные точки, вершинные точки пользователя, кривые траектории, вертикальные кривые, сегменты, ось базового тела трассы.
    /// </summary>
    public partial class AlignmentStructure
    {
        #region Private fields

        /// <summary>
        /// Flat line at Z 0 spanning the vertical profile, set by CalculatePresentationCurves
        /// through GetVerticalScanLine; while it is null, GetElevationByStation returns 0.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Line scanLine;

        /// <summary>
        /// Control points in path order. CalculateControlPoints marks the first and last as
        /// IsBoundary, and Index is renumbered after each insert, removal or flip so that it
        /// matches the list position.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<ControlPoint> controlPoints = new List<ControlPoint>();

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<ControlLine> controlLines = new List<ControlLine>();

        /// <summary>
        /// Two vertex points per control point, created with NormalizedParameter 0 and 1. They are
        /// the same objects held in ControlPoint.BaseVertexPoints, and the list is kept sorted by
        /// station, then by Z.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<VertexPoint> baseVertexPoints = new List<VertexPoint>();

        /// <summary>
        /// Vertex points added inside a trajectory curve. Each refers to the pair of base vertex
        /// points that bounds its curve, and GetUserVertexPointsBetweenBase finds them by station
        /// range.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<VertexPoint> userVertexPoints = new List<VertexPoint>();

        /// <summary>
        /// Plan curves at Z 0 in path order, with cumulative StartStation and EndStation.
        /// SetTrajectoryPath() replaces the whole list from the control points on every rebuild.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<TrajectoryCurve> trajectoryCurves = new List<TrajectoryCurve>();

        /// <summary>
        /// Unrolled profile chain built by CalculatePresentationCurves. X is the distance along the
        /// path and Z the elevation, with connecting lines between the curves of vertex points.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<VerticalCurve> verticalCurves = new List<VerticalCurve>();

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<AlignmentSegment> segments = new List<AlignmentSegment>();

        /// <summary>
        /// Sum of the trajectory curve lengths. It is the divisor for every normalized parameter
        /// and the value returned for normalized parameter 1, and it stays 0 until trajectory
        /// curves exist.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double trajectoryLength = 0;

        #endregion



        #region Constructors

        /// <summary>
        /// Конструктор экземпляра класса <see cref="AlignmentStructure"/>.
        /// </summary>
        public AlignmentStructure() { }

        /// <summary>
        /// Конструктор экземпляра класса <see cref="AlignmentStructure"/> и его производных из предпросмотра CurveDrawer.
        /// </summary>
        public AlignmentStructure(IList<ControlPointData> controlPointData)
        {
            // Each collection is reset here because CalculateControlPoints and
            // CalculateBaseVertexPoints, reached through SetTrajectoryPath, append to the existing
            // lists instead of replacing them.
            this.controlPoints = new List<ControlPoint>();
            this.controlLines = new List<ControlLine>();
            this.baseVertexPoints = new List<VertexPoint>();
            this.userVertexPoints = new List<VertexPoint>();
            this.trajectoryCurves = new List<TrajectoryCurve>();
            this.verticalCurves = new List<VerticalCurve>();
            this.segments = new List<AlignmentSegment>();
            this.trajectoryLength = 0;

            // If building the loop throws, the catch keeps this empty loop, so SetTrajectoryPath
            // gets a loop without curves.
            var boundary = new CurveLoop();
            try
            {
                var lines = new List<Curve>();
                // One line joins each pair of consecutive points in plan, so n points give at most
                // n - 1 lines. A pair closer than ShortCurveTolerance is skipped so that no
                // too-short line reaches Line.CreateBound, which throws for such lines.
                for (int i = 0; i < controlPointData.Count - 1; i++)
                {
                    if (controlPointData[i].Position.Flat(0).DistanceTo(controlPointData[i + 1].Position.Flat(0)) >=
                        GeometrySettings.ShortCurveTolerance)
                    {
                        lines.Add(Line.CreateBound(controlPointData[i].Position.Flat(0),
                            controlPointData[i + 1].Position.Flat(0)));
                    }
                }

                // CurveLoop.Create expects the lines to join end to start; when they do not, its
                // exception lands in the empty catch below.
                boundary = CurveLoop.Create(lines);
            }
            catch { }
            // Builds control points at the line ends and two base vertex points for each, then
            // rebuilds.
            this.SetTrajectoryPath(boundary);


            // Copies curve settings from the input entry with the same Guid onto each interior
            // control point. A point with no matching entry keeps its parameters, and a matching
            // entry whose CurveSettings is null sets CurveParameters to null.
            foreach (var controlPoint in this.ControlPoints)
            {
                if (controlPoint.IsBoundary)
                    continue;

                var associatedControlPointData = controlPointData.FirstOrDefault(
                    controlPointData => controlPointData.Guid == controlPoint.Guid);

                if (associatedControlPointData != null)
                {
                    controlPoint.CurveParameters = associatedControlPointData.CurveSettings?.ToCurveParameters();
                }
            }

            // Re-applying each point at its own position makes ChangeControlPointPosition build
            // associated curves from the copied parameters for the point and its neighbours. Each
            // call ends in RebuildAlignment, so n control points cause n rebuilds, and each
            // rebuild sees the curves built so far.
            for (var i = 0; i < this.ControlPoints.Count; i++)
            {
                this.ChangeControlPointPosition(this.ControlPoints[i], this.ControlPoints[i].Position);
            }
        }

        /// <summary>
        /// Конструктор экземпляра класса <see cref="AlignmentStructure"/> из замкнутого контура.
        /// </summary>
        public AlignmentStructure(CurveLoop trajectoryPath)
        {
            // The loop's curves become trajectory curves at Z 0 with no JSON data; control points
            // and base vertex points follow from them.
            this.SetTrajectoryPath(trajectoryPath);
        }
        
        /// <summary>
        /// Конструктор экземпляра класса <see cref="AlignmentStructure"/> по кривым трассы и вертикальной кривой из файла.
        /// </summary>
        public AlignmentStructure(IList<JSONCurve> trajectory, IList<JSONCurve> verticalProfile)
        {
            this.TrajectoryCurves = new List<TrajectoryCurve>();

            // Each group from CurveTypeRegistry.ToMultiJsonCurves becomes one trajectory curve.
            // Its JSON pieces are converted with GetCurve, and pieces that give null are dropped.
            var multiCurves = CurveTypeRegistry.ToMultiJsonCurves(trajectory);
            foreach (var multiCurve in multiCurves)
            {
                var curves =  multiCurve.JSONCurves.Select(jsonCurve => jsonCurve.GetCurve())
                    .Where(curve => curve != null).Select(curve => curve);

                // A single piece is used as it is. Several pieces are tessellated, points within
                // ShortCurveTolerance of each other are merged by DistinctByDistance, and a
                // non-periodic HermiteSpline is fitted through them; if that throws, the first
                // piece is kept. A group with no usable piece leaves trajectoryCurve null.
                Curve trajectoryCurve = curves.FirstOrDefault();
                if (curves.Count() > 1)
                {
                    try
                    {
                        trajectoryCurve = HermiteSpline.Create(
                            curves.SelectMany(curve => curve.Tessellate()).
                                DistinctByDistance(GeometrySettings.ShortCurveTolerance), false);   
                    }
                    catch
                    {
                    }
                }

                // The MultiJSONCurve is kept with the curve so that CalculateControlPoints can
                // pass it to the control point of a non-line curve.
                this.TrajectoryCurves.Add(new TrajectoryCurve(trajectoryCurve, multiCurve));
            }

            // Order matters. Control points come from the file curves and base vertex points from
            // the control points. SetTrajectoryPath() then replaces the file curves with curves
            // bound to those base vertex points, which CalculateUserVertexPoints needs both for
            // stations and for AddVertexPoint.
            TrajectoryLength = TrajectoryCurves.Sum(tc => tc.Curve.Length);
            this.CalculateControlPoints();
            this.CalculateBaseVertexPoints();
            this.SetTrajectoryPath();
            
            // User vertex points are added without rebuilding, so the single RebuildAlignment
            // below builds the profile once with all of them.
            this.CalculateUserVertexPoints(verticalProfile);

            this.RebuildAlignment();
        }

        #endregion



        #region Public properties

        /// <summary>
        /// Контрольные точки трассы.
        /// </summary>
        public List<ControlPoint> ControlPoints
        {
            // The setters swap the list object itself. SortAllVertexPointsCollections, Flip and
            // the rebuild steps also assign new lists, so a caller that kept an earlier list sees
            // no later changes.
            get => this.controlPoints;
            set => this.controlPoints = value;
        }

        /// <summary>
        /// Контрольные линии трассы.
        /// </summary>
        public List<ControlLine> ControlLines
        {
            get => this.controlLines;
            set => this.controlLines = value;
        }

        /// <summary>
        /// Базовые вершинные точки трассы.
        /// </summary>
        public List<VertexPoint> BaseVertexPoints
        {
            get => this.baseVertexPoints;
            set => this.baseVertexPoints = value;
        }

        /// <summary>
        /// Вершинные точки пользователя.
        /// </summary>
        public List<VertexPoint> UserVertexPoints
        {
            get => this.userVertexPoints;
            set => this.userVertexPoints = value;
        }

        /// <summary>
        /// Кривые траектории, представляющие сущности, отсекаемые контрольными точками трассы.
        /// </summary>
        public List<TrajectoryCurve> TrajectoryCurves
        {
            get => this.trajectoryCurves;
            set => this.trajectoryCurves = value;
        }

        /// <summary>
        /// Вертикальные кривые базового тела трассы.
        /// </summary>
        public List<VerticalCurve> VerticalCurves
        {
            get => this.verticalCurves;
            set => this.verticalCurves = value;
        }

        /// <summary>
        /// Сегменты трассы.
        /// </summary>
        public List<AlignmentSegment> Segments
        {
            get => this.segments;
            set => this.segments = value;
        }

        /// <summary>
        /// Линия сканирования.
        /// </summary>
        public Line ScanLine
        {
            get => this.scanLine;
            set => this.scanLine = value;
        }
        
        /// <summary>
        /// Длина кривой траектории в метрах.
        /// </summary>
        public double TrajectoryLength
        {
            get => this.trajectoryLength;
            set => this.trajectoryLength = value;
        }

        #endregion



        #region Set data from structures

        /// <summary>
        /// Установка граничных кривых трассы и перестройки.
        /// </summary>
        private void SetTrajectoryPath(CurveLoop trajectoryPath)
        {
            // TranslateToZ(0) moves the loop's curves to Z 0. The new trajectory curves have no
            // MultiJSONCurve, so CalculateControlPoints creates their curve control points without
            // JSON data. ControlPoints is not cleared here, so new points are appended to any
            // already present.
            this.TrajectoryCurves = trajectoryPath.TranslateToZ(0).Select(c =>
                new TrajectoryCurve(c, null)).ToList();
                
            this.TrajectoryLength = this.TrajectoryCurves.Sum(c => c.Curve.Length);
            this.CalculateControlPoints();
            this.CalculateBaseVertexPoints();
            this.RebuildAlignment();
        }

        #endregion



        #region Public methods

        /// <summary>
        /// Все элементы (точки и сегементы) трассы (с вершинными точками, но без элементов контрольных линий).
        /// </summary>
        public IEnumerable<IAlignmentElement> GetAllElements()
        {
            // The result holds control points, then base vertex points, then user vertex points,
            // then segments; control lines and trajectory curves are left out. AddRange copies the
            // lists as they are at the call.
            var list = new List<IAlignmentElement>();
            list.AddRange(controlPoints);
            list.AddRange(baseVertexPoints);
            list.AddRange(userVertexPoints);
            list.AddRange(segments);
            IEnumerable<IAlignmentElement> allElements = list;

            return allElements;
        }

        /// <summary>
        /// Элемент трассы по элементу Revit.
        /// </summary>
        public IAlignmentElement GetElement(Element element)
        {
            // Converts the Revit element's UniqueId with ToGuid and searches control points first,
            // then every vertex point in station order, then segments; the first match wins, and
            // null means nothing matched. Points with Guid.Empty are passed over, and segments
            // without BaseGuids are not considered.
            IAlignmentElement item = this.ControlPoints.Where(controlPoint => controlPoint.Guid != Guid.Empty).
                FirstOrDefault(controlPoint => controlPoint.Guid == element.UniqueId.ToGuid());
            if (item == null)
            {
                item = this.GetAllVertexPoints().Where(vertexPoint => vertexPoint.Guid != Guid.Empty).
                    FirstOrDefault(vertexPoint => vertexPoint.Guid == element.UniqueId.ToGuid());
            }
            if (item == null)
            {
                item = this.Segments.Where(segment => segment.BaseGuids != null).
                    FirstOrDefault(segment => segment.Guid == element.UniqueId.ToGuid());
            }
            IAlignmentElement alignmentElement = item;
            return alignmentElement;
        }

        /// <summary>
        /// Вычисляет контрольные точки трассы.
        /// </summary>
        public void CalculateControlPoints()
        {
            // Adds the start of each trajectory curve, and for a non-line curve also the point
            // from GetControlPoint together with the curve and its MultiJSONCurve, then the end of
            // the last curve. For a line, an arc and a line this gives five points before pruning:
            // three curve starts, the arc's control point and the final end.
            foreach (TrajectoryCurve tCurve in this.TrajectoryCurves)
            {
                this.ControlPoints.Add(new ControlPoint(tCurve.Curve.GetEndPoint(0), null, null));
                if (!(tCurve.Curve is Line))
                {
                    this.ControlPoints.Add(new ControlPoint(tCurve.Curve.GetControlPoint(), tCurve.MultiJSONCurve, tCurve.Curve));
                }
            }
            if (this.TrajectoryCurves.Any())
                this.ControlPoints.Add(new ControlPoint(this.TrajectoryCurves.Last().Curve.GetEndPoint(1), null, null));

            // Interior points without an AssociatedCurve that lie within ExtraPointsTolerance of
            // the line through their two neighbours are dropped; for example, (5,0,0) between
            // (0,0,0) and (10,0,0) has offset 0. Removals are collected first so that the scan
            // keeps the original neighbours. The first and last points are never tested.
            var removedControlPoints = new List<ControlPoint>();
            for (int i = 1; i < this.ControlPoints.Count - 1; i++)
            {
                if (this.ControlPoints[i].AssociatedCurve != null)
                {
                    continue;
                }
                XYZ p0 = this.ControlPoints[i - 1].Position;
                XYZ p = this.ControlPoints[i].Position;
                XYZ p2 = this.ControlPoints[i + 1].Position;
                // The unbound line runs from p0 toward p2, so the projection distance is the
                // perpendicular offset of p from that line.
                Line unbound = Line.CreateUnbound(p0, (p2 - p0).Normalize());
                double num = unbound.Project(p).Distance;
                if (num < GeometrySettings.ExtraPointsTolerance)
                {
                    removedControlPoints.Add(this.ControlPoints[i]);
                }
            }
            
            foreach (var removedControlPoint in removedControlPoints)
            {
                this.ControlPoints.Remove(removedControlPoint);
            }

            // Index is renumbered after the removals so that it matches the list position.
            for (int i = 0; i < this.ControlPoints.Count; i++)
            {
                this.ControlPoints[i].Index = i;
            }

            // Only the current ends are flagged; the flag is not cleared on other points here.
            if (ControlPoints.Any())
            {
                this.ControlPoints.FirstOrDefault().IsBoundary = true;
                this.ControlPoints.LastOrDefault().IsBoundary = true;
            }
        }

        /// <summary>
        /// Создает контрольные линии трассы.
        /// </summary>
        public void CreateControlLines()
        {
            // A fresh list with one line for each pair of neighbours: n control points give n - 1
            // control lines.
            this.ControlLines = new List<ControlLine>();
            for (int i = 0; i < this.ControlPoints.Count - 1; i++)
            {
                this.ControlLines.Add(new ControlLine(this.ControlPoints[i], this.ControlPoints[i + 1], this));
            }
        }

        /// <summary>
        /// Создает вспомогательные пунктирные линии для контрольных точек.
        /// </summary>
        public void CreateControlPointsGuides()
        {
            // Every control point gets a new, empty Guides list, and only points with an
            // AssociatedCurve get lines. Each line runs from a base vertex point to the control
            // point lifted to the average Z of its first and last base vertex points; for example,
            // Z 10 and 12 give 11.
            foreach (ControlPoint controlPoint in this.ControlPoints)
            {
                controlPoint.Guides = new List<Curve>();
                if (controlPoint.AssociatedCurve == null)
                {
                    continue;
                }
                double z = (controlPoint.BaseVertexPoints.First().Position.Z + 
                    controlPoint.BaseVertexPoints.Last().Position.Z) / 2.0;
                XYZ p = controlPoint.Position.Flat(z);
                foreach (VertexPoint vertexPoint in controlPoint.BaseVertexPoints)
                {
                    // Vertex points without a position, or lying within ShortCurveTolerance of the
                    // lifted control point, get no guide, because the line would be degenerate.
                    if (vertexPoint.Position == null || vertexPoint.Position.DistanceTo(p) < GeometrySettings.ShortCurveTolerance)
                    {
                        continue;
                    }
                    Line line = Line.CreateBound(vertexPoint.Position, p);
                    // The graphics style is applied only when the style element in
                    // AlignmentSetup.BlackFineLineStyle exists and is still valid; otherwise the
                    // line is added without a style.
                    if (AlignmentSetup.BlackFineLineStyle.Item2?.IsValidObject == true)
                    {
                        line.SetGraphicsStyleId(AlignmentSetup.BlackFineLineStyle.Item2.Id);
                    }
                    controlPoint.Guides.Add(line);
                }
            }
        }
        
        /// <summary>
        /// Вычисляет базовые вершинные точки трассы.
        /// </summary>
        public void CalculateBaseVertexPoints()
        {
            // Every control point gets two vertex points at its position, with NormalizedParameter
            // 0 and 1. The same objects go into the control point's list and into
            // BaseVertexPoints.
            foreach (ControlPoint controlPoint in this.ControlPoints)
            {
                var start = new VertexPoint(controlPoint.Position, null){NormalizedParameter = 0};
                var end = new VertexPoint(controlPoint.Position, null){NormalizedParameter = 1};

                controlPoint.BaseVertexPoints.Add(start);
                controlPoint.BaseVertexPoints.Add(end);

                this.BaseVertexPoints.Add(start);
                this.BaseVertexPoints.Add(end);
            }
            // For a control point with an associated curve, the pair moves to the curve's start
            // and end and BaseVertexPointsInSamePlace is cleared. Points without a curve keep both
            // vertex points at the control point.
            foreach (ControlPoint controlPoint in this.ControlPoints.Where(cp => cp.AssociatedCurve != null))
            {
                controlPoint.BaseVertexPointsInSamePlace = false;
                controlPoint.BaseVertexPoints.FirstOrDefault()?.SetPosition(controlPoint.AssociatedCurve.GetEndPoint(0));
                controlPoint.BaseVertexPoints.LastOrDefault()?.SetPosition(controlPoint.AssociatedCurve.GetEndPoint(1));
            }

            // Stations are measured against the trajectory curves present now. In the constructors
            // these are still the input curves, which SetTrajectoryPath() later replaces.
            for (int i = 0; i < this.BaseVertexPoints.Count; i++)
            {
                this.BaseVertexPoints[i].Station = this.GetStationByPoint(this.BaseVertexPoints[i].Position, out var nearestTrajectoryCurve);
            }

            // Measures every vertex point again and sorts both lists by station.
            this.CalculateVertexPointStations();
        }

        /// <summary>
        /// Вычисляет вершинные точки пользователя трассы.
        /// </summary>
        public void CalculateUserVertexPoints(IList<JSONCurve> verticalProfile)
        {
            // With an empty profile, no elevation is set and no user vertex point is added.
            if (!verticalProfile.Any())
                return;
            
            // Each JSON curve becomes its own VerticalCurve. In the file profile X runs along the
            // path and Y is the elevation, as the Y-direction intersections below show.
            var verticalCurves = verticalProfile.Select(jsonCurve => new MultiJSONCurve(new[] { jsonCurve }))
                .Select(multiCurve => new VerticalCurve(multiCurve.JSONCurves.First().GetCurve(), multiCurve));

            // The Y = 0 line from the profile's first start to its last end serves as the station
            // axis. Evaluating it at a station's raw parameter gives the X to intersect, and
            // projecting a profile point onto it gives that point's station.
            var trajectoryElevation = 
                Line.CreateBound(
                    verticalCurves.First().Curve.GetEndPoint(0).SetY(0), 
                    verticalCurves.Last().Curve.GetEndPoint(1).SetY(0));

            for (var i = 0; i < BaseVertexPoints.Count; i++)
            {
                XYZ elevationPoint = new XYZ();
                // Relies on BaseVertexPoints being sorted by station. Indices 0 and 1 are the
                // first control point's pair and take the profile's start elevation, and the last
                // two take its end elevation. With three control points, indices 0, 1, 4 and 5 are
                // set this way, while 2 and 3 are intersected.
                if (i.Equals(0) || i.Equals(1))
                {
                    BaseVertexPoints[i].SetElevation(verticalCurves.First().Curve.GetEndPoint(0).Y);
                    continue;
                }
                
                if (i.Equals(BaseVertexPoints.Count - 2) || i.Equals(BaseVertexPoints.Count - 1))
                {
                    BaseVertexPoints[i].SetElevation(verticalCurves.Last().Curve.GetEndPoint(1).Y);
                    continue;
                }

                XYZ p = trajectoryElevation.Evaluate(BaseVertexPoints[i].Station, false);
                // A line along Y, starting at ExtremeMinElevation, is intersected with each
                // profile curve, and the first overlap gives the elevation. When no curve is hit,
                // elevationPoint stays at the origin and the elevation becomes 0.
                Line intersectionFinder = Line.CreateUnbound(
                    new XYZ(p.X, GeometrySettings.ExtremeMinElevation, p.Z), XYZ.BasisY);

                foreach (var verticalCurve in verticalCurves)
                {
                    var intersecting = CurveIntersector.Intersect(intersectionFinder, verticalCurve.Curve, out var results);

                    if (intersecting.Equals(SetComparisonResult.Overlap))
                    {
                        elevationPoint = results[0].XYZPoint;
                        break;
                    }
                }
                
                BaseVertexPoints[i].SetElevation(elevationPoint.Y);
            }


            // The profile vertices are the start of every profile curve, the control point of each
            // non-line curve with its JSON data, and the end of the last curve.
            List<VertexPoint> vertexPoints = new List<VertexPoint>();
            foreach (VerticalCurve verticalCurve in verticalCurves)
            {
                vertexPoints.Add(new VertexPoint(verticalCurve.Curve.GetEndPoint(0), null));
                if (!(verticalCurve.Curve is Line))
                {
                    vertexPoints.Add(new VertexPoint(verticalCurve.Curve.GetControlPoint(), verticalCurve.MultiJSONCurve));
                }
            }
            vertexPoints.Add(new VertexPoint(verticalCurves.Last().Curve.GetEndPoint(1), null));

            // When every profile curve is a line, every joint is kept. Otherwise, collinear points
            // without an AssociatedCurve are dropped with the same perpendicular test used in
            // CalculateControlPoints.
            if (!verticalCurves.All(x => x.Curve.GetType() == typeof(Line)))
            {
                var removedVertexPoints = new List<VertexPoint>();
                for (int i = 1; i < vertexPoints.Count - 1; i++)
                {
                    if (vertexPoints[i].AssociatedCurve != null)
                    {
                        continue;
                    }
                    XYZ p0 = vertexPoints[i - 1].Position;
                    XYZ p = vertexPoints[i].Position;
                    XYZ p2 = vertexPoints[i + 1].Position;
                    Line unbound = Line.CreateUnbound(p0, (p2 - p0).Normalize());
                    double num = unbound.Project(p).Distance;
                    if (num < GeometrySettings.ExtraPointsTolerance)
                    {
                        removedVertexPoints.Add(vertexPoints[i]);
                    }
                }
            
                foreach (var removedVertexPoint in removedVertexPoints)
                {
                    vertexPoints.Remove(removedVertexPoint);
                }
            }

            
            // Each profile vertex gets a station by projection onto the station axis. If no vertex
            // point holds exactly that station, a user vertex is added at the plan point with Z
            // set to the profile Y, without a rebuild. If a base vertex point holds that station,
            // it instead gets a clone of the curve parameters.
            foreach (var vertexPoint in vertexPoints)
            {
                var currentStation = trajectoryElevation.Project(vertexPoint.Position).Parameter;
                var pointAtElevationCurve = this.GetPointByStation(currentStation, out var stationTrajectoryCurve, out var normalizedParameter);
                if (pointAtElevationCurve != null)
                {
                    if (!IsVertexExists(currentStation))
                    {
                        AddVertexPoint(stationTrajectoryCurve, pointAtElevationCurve.Flat(vertexPoint.Position.Y), vertexPoint.CurveParameters, false);
                        continue;
                    }
                    
                    var userVertexPoint = this.BaseVertexPoints.FirstOrDefault(
                        bvp => bvp.Station == currentStation);
            
                    //пользовательские вершинные точки являющиеся базовыми вершинными в файле
                    if (userVertexPoint != null)
                    {
                        userVertexPoint.CurveParameters = vertexPoint.CurveParameters?.Clone();
                    }
                }
            }
        }
        
        /// <summary>
        /// Изменяет положение контрольной точки.
        /// </summary>
        public void ChangeControlPointPosition(ControlPoint changedControlPoint, XYZ newPosition)
        {
            // The control point is kept at Z 0. The points to update are this one and its direct
            // neighbours in path order; -1 marks a missing neighbour and is filtered out, so an
            // end point updates two points and an interior one updates three.
            changedControlPoint.Position = newPosition.Flat(0);
            var idPoint = ControlPoints.IndexOf(changedControlPoint);
            var prevControlPointNumber = idPoint.Equals(0) ? -1 : idPoint - 1;
            var nextControlPointNumber  = idPoint.Equals(ControlPoints.Count - 1) ? -1 : idPoint + 1;
            var dependencyControlPoints = new List<int>{prevControlPointNumber, idPoint, nextControlPointNumber}.
                Where(number => number >= 0).
                Select(number => ControlPoints[number]);
            
            foreach (var dependencyControlPoint in dependencyControlPoints)
            {
                // The index is read again for each dependent point because each one needs its own
                // neighbours.
                idPoint = ControlPoints.IndexOf(dependencyControlPoint);
                // получить соседние и связать дугу
                var controlPointsAroundCurveControlPoint = new List<int>{idPoint - 1, idPoint, idPoint + 1}.
                    Where(number => number >= 0 && number < ControlPoints.Count).
                    Select(number => ControlPoints[number]);
                // Only a point with neighbours on both sides gets an associated curve built from
                // the three positions. The first position is replaced by the end of the previous
                // point's associated curve when it has one, so the new curve starts where the
                // previous curve ends rather than at the previous corner.
                if (controlPointsAroundCurveControlPoint.Count().Equals(3))
                {
                    XYZ startPositionForFixedEdge = 
                        ControlPoints[idPoint - 1].AssociatedCurve != null ? 
                            ControlPoints[idPoint - 1].AssociatedCurve.GetEndPoint(1).Flat(0) : 
                            ControlPoints[idPoint - 1].Position.Flat(0);
                    var arrayPoints = controlPointsAroundCurveControlPoint.Select(p => p.Position).ToList();
                    if (startPositionForFixedEdge != null && arrayPoints.Any())
                    {
                        arrayPoints.RemoveAt(0);
                        arrayPoints.Insert(0, startPositionForFixedEdge);
                    }

                    // Dependents run in path order. When B, between A and C, moves, B is built
                    // from A (or A's curve end), B and C, and C then uses B's new curve end.
                    // Boundary points skip this step.
                    CurveCreation.CreateAssociatedTrajectoryCurve(arrayPoints, dependencyControlPoint);
                }

                #region перемещение базовых вершин

                // Without a curve, both base vertex points sit on the control point in plan and
                // share the average of their two elevations; for example, Z 10 and 12 become 11.
                // With a curve, base vertex 0 moves in plan to the curve start and base vertex 1
                // to its end, each keeping its own Z. The list needs at least two entries.
                if (dependencyControlPoint.AssociatedCurve == null)
                {
                    dependencyControlPoint.BaseVertexPointsInSamePlace = true;
                    foreach (var dependencyBaseVertexPoint in dependencyControlPoint.BaseVertexPoints)
                    {
                        dependencyBaseVertexPoint.SetPositionXY(dependencyControlPoint.Position.X, dependencyControlPoint.Position.Y);
                    }

                    var elevation =
                    (dependencyControlPoint.BaseVertexPoints.First().Position.Z +
                     dependencyControlPoint.BaseVertexPoints.Last().Position.Z) / 2;

                    foreach (var dependencyBaseVertexPoint in dependencyControlPoint.BaseVertexPoints)                    
                        dependencyBaseVertexPoint.SetElevation(elevation);
                }
                else
                {
                    dependencyControlPoint.BaseVertexPointsInSamePlace = false;
                    for (var i = 0; i < 2; i++)
                    {
                        var point = dependencyControlPoint.AssociatedCurve.GetEndPoint(i);
                        dependencyControlPoint.BaseVertexPoints[i].SetPositionXY(point.X, point.Y);
                    }
                }

                #endregion
            }
            // A single rebuild runs after all dependents are updated, so the trajectory and
            // profile see every new curve.
            RebuildAlignment();
        }

        /// <summary>
        /// Перестраивает элементы трассы. Последовательность важна.
        /// </summary>
        public void RebuildAlignment()
        {
            // With no control points nothing is rebuilt, because SetTrajectoryPath() starts from
            // the first control point.
            if (!ControlPoints.Any())
                return;

            // The order is required. Trajectory curves come from control points and base vertex
            // points, stations need those curves, and the profile and 3D curves need stations.
            // Segments use the presentation curves, and control lines and guides come last. An
            // exception in any step silently ends the rebuild there, leaving the later parts as
            // they were.
            try
            {
                this.SetTrajectoryPath();
                this.CalculateVertexPointStations();
                this.CalculatePresentationCurves();
                this.CreateAlignmentSegments();
                this.CreateControlLines();
                this.CreateControlPointsGuides();
            }
            catch (Exception) { }
        }
        
        /// <summary>
        /// Walks the control points while keeping boundVertexPoints, the base vertex point where
        /// the path so far ends, starting at the first point's last base vertex point.
        /// </summary>
        private void SetTrajectoryPath()
        {
            this.TrajectoryCurves = new List<TrajectoryCurve>();
            var boundVertexPoints = this.ControlPoints.FirstOrDefault().BaseVertexPoints.LastOrDefault();
            for (int i = 0; i < this.ControlPoints.Count - 1; i++)
            {
                TrajectoryCurve trajectoryCurve = new TrajectoryCurve();
                // Before a control point with a curve, a connecting line runs from the current end
                // to the curve start, bound to that end and to the point's first base vertex
                // point; it is skipped when shorter than ShortCurveTolerance. The curve follows at
                // Z 0. For corners A and C around arc point B, this gives line, arc, line.
                if (this.ControlPoints[i + 1].AssociatedCurve != null)
                {
                    if (boundVertexPoints.Position.Flat(0).DistanceTo(this.ControlPoints[i + 1].AssociatedCurve.GetEndPoint(0).Flat(0)) >= GeometrySettings.ShortCurveTolerance)
                    {
                        Line boundLine = Line.CreateBound(boundVertexPoints.Position.Flat(0), this.ControlPoints[i + 1].AssociatedCurve.GetEndPoint(0).Flat(0));
                        trajectoryCurve = new TrajectoryCurve(boundLine, null)
                        {
                            BoundVertexPoints = new List<VertexPoint>() { boundVertexPoints, this.ControlPoints[i + 1].BaseVertexPoints.First() },
                            MultiJSONCurve = new MultiJSONCurve(new List<JSONCurve>() { new JSONLine(boundLine) })
                        };
                        TrajectoryCurves.Add(trajectoryCurve);
                    }
                    // BoundVertexPoints here is the control point's own list object, so later
                    // edits to that list show in this trajectory curve.
                    trajectoryCurve = new TrajectoryCurve(this.ControlPoints[i + 1].AssociatedCurve.TranslateToZ(0), null)
                    {
                        BoundVertexPoints = this.ControlPoints[i + 1].BaseVertexPoints,
                        MultiJSONCurve = this.ControlPoints[i + 1].MultiJSONCurve
                    };
                    TrajectoryCurves.Add(trajectoryCurve);
                }
                else
                {
                    // Without a curve, only a line to the control point itself is added, bound to
                    // the current end and the point's first base vertex point.
                    if (boundVertexPoints.Position.Flat(0).DistanceTo(this.ControlPoints[i + 1].Position.Flat(0)) >= GeometrySettings.ShortCurveTolerance)
                    {
                        var boundLine = Line.CreateBound(boundVertexPoints.Position.Flat(0), this.ControlPoints[i + 1].Position.Flat(0));
                        trajectoryCurve = new TrajectoryCurve(boundLine, null)
                        {
                            BoundVertexPoints = new List<VertexPoint>() { boundVertexPoints, this.ControlPoints[i + 1].BaseVertexPoints.First() },
                            MultiJSONCurve = new MultiJSONCurve(new List<JSONCurve>() { new JSONLine(boundLine) })
                        };
                        TrajectoryCurves.Add(trajectoryCurve);
                    }
                }
                // The path now ends at this point's last base vertex point, which is the curve end
                // when the point has a curve.
                boundVertexPoints = this.ControlPoints[i + 1].BaseVertexPoints.LastOrDefault();
            }
            
            for (int i = 0; i < TrajectoryCurves.Count; i++)
            {
                TrajectoryCurves[i].Index = i;
            }

            // Stations accumulate curve lengths. Lengths 10, 5 and 20 give a total of 35, starts
            // of 0, 10 and 15, ends of 10, 15 and 35, and NormalizedParameter 0, about 0.286 and
            // about 0.429. A zero total gives every curve NormalizedParameter 0.
            TrajectoryLength = TrajectoryCurves.Sum(tc => tc.Curve.Length);

            double currentStation = 0;
            for (int i = 0; i < TrajectoryCurves.Count; i++)
            {
                TrajectoryCurves[i].StartStation = currentStation;
                TrajectoryCurves[i].NormalizedParameter = TrajectoryLength > 0 ? currentStation / TrajectoryLength : 0;
                TrajectoryCurves[i].EndStation = currentStation + TrajectoryCurves[i].Curve.Length;
                currentStation = TrajectoryCurves[i].EndStation;
            }
        }

        /// <summary>
        /// Возвращает все пользовательские вершинные точки <see cref="UserVertexPoints"/>, находящиеся между базовыми вершинными точками из <paramref name="baseVertexPoints"/>.
        /// </summary>
        public IEnumerable<VertexPoint> GetUserVertexPointsBetweenBase(
            IEnumerable<VertexPoint> baseVertexPoints)
        {
            // Returns, in station order, the user vertex points whose station lies in the closed
            // range between the lowest and highest station of the given points; points flagged
            // IsBaseVertex are left out. The query runs when enumerated, so it sees the stations
            // and list at that moment. Min and Max throw for an empty argument as soon as any user
            // vertex point is tested.
            return UserVertexPoints.Where(userVertexPoint =>
                        userVertexPoint.Station >= baseVertexPoints.Min(baseVertexPoint => baseVertexPoint.Station) &&
                        userVertexPoint.Station <= baseVertexPoints.Max(baseVertexPoint => baseVertexPoint.Station) &&
                        !userVertexPoint.IsBaseVertex)
                    .OrderBy(userVertexPoint => userVertexPoint.Station);
        }

        /// <summary>
        /// Все вершинные точки трассы.
        /// </summary>
        public List<VertexPoint> GetAllVertexPoints()
        {
            // Base vertex points come first, so with equal station and Z the stable sort keeps a
            // base vertex point before a user one.
            var vertexPoints = new List<VertexPoint>();
            vertexPoints.AddRange(this.BaseVertexPoints);
            vertexPoints.AddRange(this.UserVertexPoints);
            vertexPoints =
                vertexPoints.OrderBy(vertexPoint => vertexPoint.Station).ThenBy(vertexPoint => vertexPoint.Position.Z)
                    .ToList();
            List<VertexPoint> allVertexPoints = vertexPoints;
            
            return allVertexPoints;
        }

        /// <summary>
        /// The vertex point (base or user) with the given Guid, or null.
        /// </summary>
        public VertexPoint GetVertexPointByGuid(Guid guid)
        {
            // Base vertex points are searched before user ones; the result is null when no Guid
            // matches.
            return this.BaseVertexPoints.Concat(this.UserVertexPoints).FirstOrDefault(vertexPoint => vertexPoint.Guid == guid);
        }
        /// <summary>
        /// Вычисляет пикетажные данные вершинных точек трассы.
        /// </summary>
        public void CalculateVertexPointStations()
        {
            // Every station is measured again against the current trajectory curves, then both
            // lists are sorted. Code that reads positions in the sorted lists, such as the index
            // checks in CalculateUserVertexPoints, depends on this call.
            List<VertexPoint> allVertexPoints = this.GetAllVertexPoints();
            for (int i = 0; i < allVertexPoints.Count; i++)
            {
                TrajectoryCurve trajectoryCurve;
                allVertexPoints[i].Station = this.GetStationByPoint(allVertexPoints[i].Position, out trajectoryCurve);
            }
            this.SortAllVertexPointsCollections();
        }

        /// <summary>
        /// Сортирует все коллекции <see cref="AlignmentStructure.UserVertexPoints"/> и <see cref="AlignmentStructure.BaseVertexPoints"/> по пикетажу.
        /// </summary>
        private void SortAllVertexPointsCollections()
        {
            // New lists are assigned. Equal stations, such as those of the two base vertex points
            // of a corner without a curve, are ordered by Z.
            this.BaseVertexPoints = this.BaseVertexPoints.OrderBy(bvp => bvp.Station).
                ThenBy(bvp => bvp.Position.Z).ToList();

            this.UserVertexPoints = this.UserVertexPoints.OrderBy(uvp => uvp.Station).
                ThenBy(uvp => uvp.Position.Z).ToList();
        }
        

        /// <summary>
        /// Нормированный параметр на трассе в <see cref="normalizatedParameter"/>.
        /// </summary>
        ///  <param name="normalizatedParameter">Нормированный параметр.</param>
        public double GetElevationByNormalizatedParameter(double normalizatedParameter)
        {
            var elevation = this.GetElevationByStation(this.GetStationByNormalizatedParameter(normalizatedParameter));
            return elevation;
        }

        /// <summary>
        /// Высотная отметка в <see cref="station"/>.
        /// </summary>
        ///  <param name="station">Пикетаж.</param>
        public double GetElevationByStation(double station)
        {
            double z = 0;
            // Returns 0 while no profile or scan line exists. The scan line is evaluated at the
            // raw parameter equal to the station, and a line along Z from ExtremeMinElevation is
            // intersected with each profile curve in turn; the first overlap gives the elevation.
            // Curves without geometry are skipped, and no hit also gives 0.
            if (this.VerticalCurves.Count == 0 || this.ScanLine == null)
            {
                return z;
            }

            var point = this.ScanLine.Evaluate(station, false);
            XYZ pointAtCurve = null;
            var intersectionFinder = Line.CreateUnbound(point.Flat(GeometrySettings.ExtremeMinElevation), XYZ.BasisZ);
            
            foreach (VerticalCurve curve in this.VerticalCurves)
            {
                if (curve.Curve == null)
                {
                    continue;
                }
                if (CurveIntersector.Intersect(intersectionFinder, curve.Curve, out IntersectionResultArray results).Equals(SetComparisonResult.Overlap))
                {
                    pointAtCurve = results[0].XYZPoint;
                    break;
                }
            }
            
            if (pointAtCurve != null)
            {
                z = pointAtCurve.Z;
            }

            return z;
        }

        /// <summary>
        /// Точка, представляющая собой разбитие по нормализованному параметру на трассе в <see cref="normalizatedParameter"/>. Выходной параметр <see cref="stationTrajectoryCurve"/> содержит отсекаемую кривую траектории.
        /// </summary>
        ///  <param name="normalizatedParameter">Нормализованный параметр.</param>
        /// <param name="stationTrajectoryCurve">Отсекаемая кривая траектории.</param>
        public XYZ GetPointByNormalizatedParameter(double normalizatedParameter, out TrajectoryCurve stationTrajectoryCurve)
        {
            // Finds the plan point at the station and replaces its Z with the profile elevation
            // there; the result is null when no trajectory curve covers the station. The local
            // normalized parameter from GetPointByStation overwrites the argument and is not
            // returned.
            stationTrajectoryCurve = null;
            XYZ point = null;

            var station = this.GetStationByNormalizatedParameter(normalizatedParameter);
            point = this.GetPointByStation(station, out stationTrajectoryCurve, out normalizatedParameter);
            if (point != null)
            {
                var elevation = this.GetElevationByStation(station);
                point = point.Flat(elevation);
            }
            return point;
        }

        /// <summary>
        /// Нормированный параметр на трассе для заданной точки.
        /// </summary>
        ///  <param name="point">Точка.</param>
        public double GetNormalizedParameterByTrajectory(XYZ point)
        {
            // Projects the point onto the nearest trajectory curve to get its station, then
            // divides by TrajectoryLength.
            var station = this.GetStationByPoint(point, out var nearestTrajectoryCurve);
            var normalizedParameterByTrajectory = this.GetNormalizedParameterByTrajectory(station);
            return normalizedParameterByTrajectory;
        }
        /// <summary>
        /// Направление на трассе в <see cref="normalizedParameter"/>.
        /// </summary>
        ///  <param name="normalizedParameter">Нормированный параметр.</param>
        public XYZ GetDirectionAtNormalizedParameter(double normalizedParameter)
        {
            var station = GetStationByNormalizatedParameter(normalizedParameter);
            var directionAtStation = GetDirectionAtStation(station);
            return directionAtStation;
        }
        /// <summary>
        /// Направление на трассе в <see cref="station"/>.
        /// </summary>
        ///  <param name="station">Пикетаж.</param>
        public XYZ GetDirectionAtStation(double station)
        {
            XYZ XYZ;
            // The tangent comes from the first derivative of the covering trajectory curve at its
            // local normalized parameter, scaled to unit length; it is null when no curve covers
            // the station.
            var point = this.GetPointByStation(station, out var nearestTrajectoryCurve, out var normalizedParameter);
            if (nearestTrajectoryCurve == null)
            {
                XYZ = null;
            }
            else
            {
                var directionAtStation = 
                    nearestTrajectoryCurve.Curve.ComputeDerivatives(normalizedParameter, true).BasisX.Normalize();
                XYZ = directionAtStation;
            }
            return XYZ;
        }

        /// <summary>
        /// Нормированный параметр на трассе в <see cref="station"/>.
        /// </summary>
        ///  <param name="station">Пикетаж.</param>
        public double GetNormalizedParameterByTrajectory(double station)
        {
            // Exactly 0 maps to 0. Other stations are divided by TrajectoryLength and snapped to 1
            // when above 1 or less than 0.001 below it; with length 200, station 199.9 gives
            // 0.9995 and becomes 1. Negative stations pass through unchanged, and with length 0 a
            // positive station divides to infinity and becomes 1.
            double result;
            if (station.Equals(0.0))
            {
                result = 0.0;
            }
            else
            {
                var normalizedParameter = station / this.TrajectoryLength;
                if (normalizedParameter > 1.0 || 1.0 - normalizedParameter < 0.001)
                        normalizedParameter = 1.0;
                result = normalizedParameter;
            }
            return result;
        }

        /// <summary>
        /// Пикетаж на трассе в <see cref="normalizatedParameter"/>.
        /// </summary>
        ///  <param name="normalizatedParameter">Пикетаж.</param>        
        public double GetStationByNormalizatedParameter(double normalizatedParameter)
        {
            // Exactly 0 and 1 map to the path ends. Other values are scaled by TrajectoryLength
            // and snapped to the length when above it or within 0.01 of it; with length 200,
            // 0.99996 gives 199.992, which is 0.008 short and becomes 200.
            double result;
            if (normalizatedParameter.Equals(0.0))
            {
                result = 0.0;
            }
            else if (normalizatedParameter.Equals(1.0))
            {
                result = this.TrajectoryLength;
            }
            else
            {
                var normalizedParameter = normalizatedParameter * this.TrajectoryLength;
                if (normalizedParameter > TrajectoryLength || Math.Abs(TrajectoryLength - normalizedParameter) < 0.01)
                        normalizedParameter = TrajectoryLength;
                result = normalizedParameter;
            }
            return result;
        }

        /// <summary>
        /// Точка, представляющая собой разбитие по пикетажу на трассе в <see cref="station"/>. Выходной параметр <see cref="stationTrajectoryCurve"/> содержит отсекаемую кривую траектории.
        /// </summary>
        ///  <param name="station">Пикетаж. Выходной параметр <see cref="stationTrajectoryCurve"/> содержит отсекаемую кривую траектории.</param>        
        ///  <param name="normalizedParameter">Нормированный параметр.</param>        
        /// <param name="stationTrajectoryCurve">Отсекаемая кривая траектории.</param>
        public XYZ GetPointByStation(double station, out TrajectoryCurve stationTrajectoryCurve, out double normalizedParameter)
        {
            // Stations at or below 0 give the start of the first curve, and stations at or above
            // TrajectoryLength give the end of the last, so at least one trajectory curve must
            // exist. Otherwise, the first curve whose cumulative end, rounded to six decimals,
            // reaches the station covers it, and num is moved back to that curve's start.
            stationTrajectoryCurve = null;
            normalizedParameter = 0.0;
            double num = 0.0;
            XYZ result;
            if (station <= 0.0)
            {
                stationTrajectoryCurve = this.TrajectoryCurves.FirstOrDefault();
                normalizedParameter = 0.0;
                result = stationTrajectoryCurve.Curve.GetEndPoint(0);
            }
            else
            {
                if (station >= TrajectoryLength)
                {
                    stationTrajectoryCurve = this.TrajectoryCurves.LastOrDefault();
                    normalizedParameter = 1.0;
                    result = stationTrajectoryCurve.Curve.GetEndPoint(1);
                }
                else
                {
                    foreach (TrajectoryCurve trajectoryCurve in this.TrajectoryCurves)
                    {
                        num += trajectoryCurve.Curve.Length;
                        if (Math.Round(num, 6) < Math.Round(station, 6))
                        {
                            continue;
                        }
                        num -= trajectoryCurve.Curve.Length;
                        stationTrajectoryCurve = trajectoryCurve;
                        break;
                    }
                    if (stationTrajectoryCurve == null)
                    {
                        result = null;
                    }
                    else
                    {
                        // The local normalized parameter is the offset into the curve divided by
                        // its length, clamped to 1. With lengths 10, 5 and 20, station 12 lands in
                        // the second curve at 2 / 5 = 0.4, and station exactly 10 lands at the end
                        // of the first curve.
                        double num2 = station - num;
                        normalizedParameter = num2 / stationTrajectoryCurve.Curve.Length;
                        if (normalizedParameter > 1.0)
                        {
                            normalizedParameter = 1.0;
                        }
                        else if (Math.Round(normalizedParameter, 6).Equals(1.0))
                        {
                            normalizedParameter = 1.0;
                        }
                        XYZ point = stationTrajectoryCurve.Curve.Evaluate(normalizedParameter, true);
                        result = point;
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Пикетаж, представляющий собой для заданной точки. Выходной параметр <see cref="nearestTrajectoryCurve"/> содержит отсекаемую кривую траектории.
        /// </summary>
        ///  <param name="point">Точка.</param>
        /// <param name="nearestTrajectoryCurve">Находящаяся на трассе кривая траектории.</param>
        public double GetStationByPoint(XYZ point, out TrajectoryCurve nearestTrajectoryCurve)
        {
            // Projects the point, lifted to each curve's start height, onto every trajectory curve
            // and keeps the closest; a tie keeps the earlier curve. The station is the curve
            // length times the local normalized parameter, rounded to nine decimals, plus the
            // lengths of all earlier curves. A point at 0.4 on the second of curves 10, 5 and 20
            // gives 2 + 10 = 12. At least one curve must project the point.
            nearestTrajectoryCurve = null;
            double num = 0.0;
            double num2 = double.MaxValue;
            foreach (TrajectoryCurve trajectoryCurve in this.TrajectoryCurves)
            {
                var intersectionResult = trajectoryCurve.Curve.Project(point.Flat(trajectoryCurve.Curve.GetEndPoint(0).Z));
                if (intersectionResult != null && intersectionResult.Distance < num2)
                {
                    nearestTrajectoryCurve = trajectoryCurve;
                    num2 = intersectionResult.Distance;
                    num = Math.Round(trajectoryCurve.Curve.ComputeNormalizedParameter(intersectionResult.Parameter), 9);
                }
            }
            double num3 = nearestTrajectoryCurve.Curve.Length * num;
            int num4 = this.TrajectoryCurves.IndexOf(nearestTrajectoryCurve);
            if (num4 > 0)
            {
                num3 += this.TrajectoryCurves.GetRange(0, num4).Sum(c => c.Curve.Length);
            }
            return num3;
        }
        
        /// <summary>
        /// Нормированный параметр, представляющий собой для заданной точки. Выходной параметр <see cref="nearestTrajectoryCurve"/> содержит отсекаемую кривую траектории.
        /// </summary>
        ///  <param name="point">Точка.</param>
        /// <param name="nearestTrajectoryCurve">Находящаяся на трассе кривая траектории.</param>
        public double GetNormalizedParameterByPoint(XYZ point, out TrajectoryCurve nearestTrajectoryCurve)
        {
            nearestTrajectoryCurve = null;
            var station = this.GetStationByPoint(point, out nearestTrajectoryCurve);
            var normalizedParameterByTrajectory = this.GetNormalizedParameterByTrajectory(station);
            return normalizedParameterByTrajectory;
        }

        /// <summary>
        /// Изменяет позицию вершинной точки по новому пикетажу <see cref="newStation"/> и вычисляет ее позицию на кривых траектории.
        /// </summary>
        /// <param name="userVertexPoint">Вершинная точка.</param>
        /// <param name="newStation">Новый пикетаж вершинной точки.</param>
        public void SetNewStation(VertexPoint userVertexPoint, double newStation)
        {
            // The station is stored even when no point is found for it. Otherwise, the vertex
            // moves in plan only, keeping its Z, and takes the local parameter and the bounding
            // base vertex list of the curve that covers the new station.
            userVertexPoint.Station = newStation;

            var point = GetPointByStation(newStation, out var trajectoryCurve, out var normalizedParameter);
            if (point == null)
                return;
            
            userVertexPoint.SetPositionXY(point.X, point.Y);
            userVertexPoint.NormalizedParameter = normalizedParameter;
            userVertexPoint.BaseVertexPoints = trajectoryCurve.BoundVertexPoints;
        }

        /// <summary>
        /// Возвращает контрольные точки, зависимые от вершинных точек из <see cref="vertexPoints"/>
        /// </summary>
        public List<ControlPoint> GetDependencyControlPoints(List<VertexPoint> vertexPoints)
        {
            // Gets the base vertex pair on each side of the selection. A base vertex point stands
            // for the whole pair of the control point that owns it, and a user vertex point stands
            // for the pair it refers to. Such a base vertex point must belong to a control point,
            // and the list must not be empty.
            var firstVertexPoint = vertexPoints.First();

            List<VertexPoint> baseVertices;
            if (firstVertexPoint.IsBaseVertex)
            {
                var associatedControlPoint = this.ControlPoints.FirstOrDefault(
                    cp => cp.BaseVertexPoints.Any(bvp => bvp == vertexPoints.First()));
                baseVertices = associatedControlPoint.BaseVertexPoints;
            }
            else
            {
                baseVertices = vertexPoints.First().BaseVertexPoints;
            }

            var lastVertex = vertexPoints.Last();
            var dependencyVertices = new List<VertexPoint>();
            if (lastVertex.IsBaseVertex)
            {
                var associatedControlPoint = this.ControlPoints.FirstOrDefault(
                    cp => cp.BaseVertexPoints.Any(bvp => bvp == vertexPoints.Last()));
                dependencyVertices = associatedControlPoint.BaseVertexPoints;
            }
            else
            {
                dependencyVertices = 
                    vertexPoints.Last().BaseVertexPoints;
            }

            List<ControlPoint> dependencyControlPoints = new List<ControlPoint>();
            // When the first pair lies wholly inside the last pair, the selection sits in one span
            // and only the owners of that pair are returned; otherwise, the owners of both pairs
            // are. Duplicates, such as one control point owning both points of a pair, are removed
            // by Guid, keeping the first.
            if (baseVertices.All(baseVertex => dependencyVertices.Contains(baseVertex)))
            {
                foreach (VertexPoint baseVertexPoint in baseVertices)
                {
                    var dependencyControlPoint = this.ControlPoints.
                        FirstOrDefault(cp => cp.BaseVertexPoints.Any(bvp => bvp == baseVertexPoint));

                    if (dependencyControlPoint == null)
                        continue;

                    dependencyControlPoints.Add(dependencyControlPoint);
                }
                dependencyControlPoints = dependencyControlPoints.GroupBy(cp => cp.Guid).Select(cp => cp.First()).
                    ToList();
            }
            else
            {
                foreach (var dependencyVertexPoint in baseVertices.Union(dependencyVertices))
                {
                    var dependencyControlPoint = this.ControlPoints.
                        FirstOrDefault(cp => cp.BaseVertexPoints.Any(bvp => bvp == dependencyVertexPoint));

                    if (dependencyControlPoint == null)
                        continue;

                    dependencyControlPoints.Add(dependencyControlPoint);
                }
                dependencyControlPoints = dependencyControlPoints.GroupBy(cp => cp.Guid).Select(cp => cp.First()).
                    ToList();
            }

            return dependencyControlPoints;
        }

        /// <summary>
        /// Сущесвует ли вершинная точка по пикетажу.
        /// </summary>
        public bool IsVertexExists(double station)
        {
            // Stations are compared exactly, so a station that differs only by rounding counts as
            // free.
            return GetAllVertexPoints().Any(vertexPoint => vertexPoint.Station == station);
        }
        
        /// <summary>
        /// Сущесвует ли вершинная точка в данной позиции.
        /// </summary>
        public bool IsVertexExists(XYZ point)
        {
            // Compares full 3D positions within the XYZ.IsAlmostEqualTo tolerance, so a point at
            // another Z counts as new.
            return GetAllVertexPoints().Any(vertexPoint => vertexPoint.Position.IsAlmostEqualTo(point));
        }
        
        /// <summary>
        /// Добавляет вершинную точку в коллекцию <see cref="UserVertexPoints"/>.
        /// </summary>
        /// <param name="trajectoryCurve">Кривая траектории принимающая вершинную точку в собственное тело.</param>
        /// <param name="newVertexPoint">Новая вершинная точка, которую добавить.</param>
        /// <param name="needRebuild">Нужно ли перестраивать элементы трассы.</param>
        /// <param name="curveParameters">Параметры кривой вершинной точки.</param>
        public VertexPoint AddVertexPoint(TrajectoryCurve trajectoryCurve, XYZ newVertexPoint, CurveParameters curveParameters = null, bool needRebuild = true)
        {
            // Returns null when a vertex point already sits at the position, when no curve is
            // given, or when the point cannot be projected onto the curve at its start height.
            // Otherwise, the new user vertex keeps the given position including Z, takes the local
            // parameter of the projection and the curve's bounding base vertex list, and gets
            // default CurveParameters when none are passed.
            VertexPoint vertexPointResult;
            if (this.IsVertexExists(newVertexPoint) || trajectoryCurve == null)
            {
                vertexPointResult = null;
            }
            else
            {
                var intersectionResult = trajectoryCurve.Curve.Project(newVertexPoint.Flat(trajectoryCurve.Curve.GetEndPoint(0).Z));
                if (intersectionResult == null)
                {
                    vertexPointResult = null;
                }
                else
                {
                    var vertexPoint = new VertexPoint(newVertexPoint, null)
                    {
                        IsBaseVertex = false,
                        NormalizedParameter = trajectoryCurve.Curve.ComputeNormalizedParameter(intersectionResult.Parameter),
                        BaseVertexPoints = trajectoryCurve.BoundVertexPoints,
                        CurveParameters = curveParameters ?? new CurveParameters()
                    };
                    // The station is measured against whichever trajectory curve is nearest, which
                    // need not be trajectoryCurve.
                    vertexPoint.Station = this.GetStationByPoint(newVertexPoint, out var nearestTrajectoryCurve);
                    this.UserVertexPoints.Add(vertexPoint);
                    // Stations are measured again and both lists re-sorted before the optional
                    // rebuild. CalculateUserVertexPoints passes needRebuild false, and its
                    // constructor rebuilds once at the end.
                    this.CalculateVertexPointStations();
                    if (needRebuild)
                        RebuildAlignment();
                    vertexPointResult = vertexPoint;
                }
            }
            return vertexPointResult;
        }

        /// <summary>
        /// Удаляет вершинные точки из коллекции <see cref="UserVertexPoints"/>.
        /// </summary>
        public void RemoveVertexPoints(List<VertexPoint> userVertexPoints)
        {
            // An empty list returns without a rebuild, and points that are not in UserVertexPoints
            // are ignored by List.Remove.
            if (!userVertexPoints.Any())
                return;

            foreach (var userVertexPoint in userVertexPoints)
                UserVertexPoints.Remove(userVertexPoint);

            RebuildAlignment();
        }
        
        /// <summary>
        /// Удаляет вершинную точки из коллекции <see cref="UserVertexPoints"/>.
        /// </summary>
        public void RemoveVertexPoint(VertexPoint userVertexPoint)
        {
            // Rebuilds even when the point was not in the list.
            this.UserVertexPoints.Remove(userVertexPoint);
            RebuildAlignment();
        }

        /// <summary>
        /// Добавляет контрольную точку в выбранную контрольную линию.
        /// </summary>
        public ControlPoint AddControlPoint(ControlLine controlLine, XYZ splitPoint, out List<VertexPoint> removedUserVertexPoints)
        {
            removedUserVertexPoints = new List<VertexPoint>();
            // A split within ShortCurveTolerance of any existing control point is refused, and
            // null is returned.
            if (ControlPoints.Any(cp => cp.Position.DistanceTo(splitPoint) < GeometrySettings.ShortCurveTolerance))
            {
                return null;
            }
            
            ControlPoint newControlPoint;
            // The split point is moved to the control line's height and projected onto its flat
            // line. The split must give exactly two pieces, or null is returned.
            var splitPointCopy = splitPoint.Flat(controlLine.FlatLine.GetEndPoint(0).Z);
            var intersectionResult = controlLine.FlatLine.Project(splitPointCopy);
            if (intersectionResult == null)
            {
                newControlPoint = null;
            }
            else
            {
                splitPointCopy = intersectionResult.XYZPoint;
                var newCurves = controlLine.FlatLine.Split(splitPointCopy);
                if (!newCurves.Count.Equals(2))
                {
                    newControlPoint = null;
                }
                else
                {
                    // The new control point has no associated curve. Its two base vertex points
                    // share its plan position at the split point's original Z, with
                    // NormalizedParameter 0 and 1, and get stations against the current trajectory
                    // curves.
                    newControlPoint = new ControlPoint(splitPointCopy, null, null);
                    var tempControlPoint1 = new VertexPoint(newControlPoint.Position.Flat(splitPoint.Z), null)
                    {
                        NormalizedParameter = 0
                    };
                    var tempControlPoint2 = new VertexPoint(newControlPoint.Position.Flat(splitPoint.Z), null)
                    {
                        NormalizedParameter = 1
                    };
                    BaseVertexPoints.Add(tempControlPoint1);
                    BaseVertexPoints.Add(tempControlPoint2);
                    CalculateVertexPointStations();
                    newControlPoint.BaseVertexPoints = new List<VertexPoint>()
                    {
                        tempControlPoint1, tempControlPoint2
                    };

                    // User vertex points between the line's two control points are rebound by
                    // their position along the line. With a split at 0.5, a point at 0.3 keeps its
                    // first base vertex point and gets the new first one, and a point at 0.7 gets
                    // the new last one and keeps its last.
                    var splitNormalizedParameter = controlLine.FlatLine.ComputeNormalizedParameter(intersectionResult.Parameter);
                    var vertexPointsBetweenControlPoints = GetUserVertexPointsBetweenBase(
                        new List<VertexPoint>()
                        {
                            controlLine.Point0.BaseVertexPoints.Last(), 
                            controlLine.Point1.BaseVertexPoints.First()
                        });

                    foreach (VertexPoint vertexPoint in vertexPointsBetweenControlPoints)
                    {
                        var normalizedParameter = 
                            controlLine.FlatLine.ComputeNormalizedParameter(
                                controlLine.FlatLine.Project(vertexPoint.Position).Parameter);
                        if (normalizedParameter < splitNormalizedParameter)
                        {
                            vertexPoint.BaseVertexPoints = new List<VertexPoint>
                            {
                                vertexPoint.BaseVertexPoints.First(),
                                newControlPoint.BaseVertexPoints.First()
                            };
                        }
                        else
                        {
                            vertexPoint.BaseVertexPoints = new List<VertexPoint>
                            {
                                newControlPoint.BaseVertexPoints.Last(),
                                vertexPoint.BaseVertexPoints.Last(),
                            };
                        }
                    }

                    // The end of the control line whose Element point is nearer the split is
                    // chosen, with the second end winning a tie. User vertex points inside that
                    // control point's own span are removed and returned through
                    // removedUserVertexPoints.
                    var pointToFind = 
                        controlLine.Point0.Element.GetPoint().Coord.DistanceTo(splitPoint) < 
                        controlLine.Point1.Element.GetPoint().Coord.DistanceTo(splitPoint) ?
                            controlLine.Point0 : 
                            controlLine.Point1;
                    removedUserVertexPoints =
                        GetUserVertexPointsBetweenBase(pointToFind.BaseVertexPoints).ToList();
                    
                    foreach (VertexPoint removedVertexPoint in removedUserVertexPoints)
                    {
                        this.UserVertexPoints.Remove(removedVertexPoint);
                    }

                    // The new point goes just before the line's second point, and Index is
                    // renumbered before the rebuild.
                    ControlPoints.Insert(ControlPoints.IndexOf(controlLine.Point1), newControlPoint);
                    for (int i = 0; i < ControlPoints.Count; i++)
                    {
                        ControlPoints[i].Index = i;
                    }

                    RebuildAlignment();
                    #region Разместить общепризнанные точки

                    // The span query runs again here, against the rebuilt stations. Each of its
                    // points takes a new local parameter on the trajectory curve whose bound
                    // vertex points include both of its base vertex points, and
                    // CalculatePresentationCurves then rebuilds the profile with those parameters.
                    foreach (VertexPoint rVertexPoint in vertexPointsBetweenControlPoints)
                    {
                        foreach (TrajectoryCurve trajectoryCurve in TrajectoryCurves)
                        {
                            if (rVertexPoint.BaseVertexPoints.All(baseVertexPoint => trajectoryCurve.BoundVertexPoints.
                                    Contains(baseVertexPoint)))
                            {
                                rVertexPoint.NormalizedParameter = trajectoryCurve.Curve.ComputeNormalizedParameter(
                                    trajectoryCurve.Curve.Project(rVertexPoint.Position).Parameter);
                            }
                        }
                    }

                    #endregion

                    CalculatePresentationCurves();
                }
            }
            return newControlPoint;
        }
        
        /// <summary>
        /// Убирает контрольную точку точку из контрольной линии по контрольной точки на линии.
        /// </summary>
        /// <param name="controlPoint">Контрольная точка.</param>
        /// <param name="newBoundaryControlPoint">Исходная контрольная точка, которую перевели в краевую.</param>
        public List<VertexPoint> RemoveControlPoint(ControlPoint controlPoint, out ControlPoint newBoundaryControlPoint)
        {
            newBoundaryControlPoint = null;
            var controlLinePointsId = ControlPoints.IndexOf(controlPoint);
            // A point not in the list returns an empty list with no change.
            if (controlLinePointsId.Equals(-1))
            {
                return new List<VertexPoint>();
            }
            var firstNeigborControlLineId = controlLinePointsId - 1;
            var secondNeigborControlLineId = controlLinePointsId + 1;
            ControlPoint firstNeigborControlLine = null, secondNeigborControlLine = null;
            if (0 <= firstNeigborControlLineId && firstNeigborControlLineId < ControlPoints.Count)
            {
                firstNeigborControlLine = ControlPoints[firstNeigborControlLineId];
            }
            if (0 <= secondNeigborControlLineId && secondNeigborControlLineId < ControlPoints.Count)
            {
                secondNeigborControlLine = ControlPoints[secondNeigborControlLineId];
            }
            
            var vertexPoints = new List<VertexPoint>();
            
            // For an interior point, the user vertex points in the span before it, in its own span
            // and in the span after it are collected for removal.
            if (firstNeigborControlLine != null && secondNeigborControlLine != null)
            {
                vertexPoints.AddRange(GetUserVertexPointsBetweenBase(
                    new List<VertexPoint> {
                        firstNeigborControlLine.BaseVertexPoints.Last(), 
                        controlPoint.BaseVertexPoints.First()}));
                vertexPoints.AddRange(GetUserVertexPointsBetweenBase(
                    new List<VertexPoint> {
                        controlPoint.BaseVertexPoints.Last(), 
                        secondNeigborControlLine.BaseVertexPoints.First()}));
                vertexPoints.AddRange(GetUserVertexPointsBetweenBase(
                    controlPoint.BaseVertexPoints));
            }
            else if (firstNeigborControlLine == null && secondNeigborControlLine != null)
            {
                // When the first point is removed, the next one becomes the boundary. Its
                // transition radius is replaced through TriangleMeshCache.WithRadius with 0, and
                // ChangeControlPointPosition at its current position rebuilds its curve and the
                // alignment before the spans are collected.
                secondNeigborControlLine.CurveParameters.TransitionCreationOptions = 
                    TriangleMeshCache.WithRadius(secondNeigborControlLine.CurveParameters.TransitionCreationOptions, 0);
                ChangeControlPointPosition(secondNeigborControlLine, secondNeigborControlLine.Position);
                vertexPoints.AddRange(GetUserVertexPointsBetweenBase(
                    new List<VertexPoint>()
                    {
                        secondNeigborControlLine.BaseVertexPoints.First(),
                        secondNeigborControlLine.BaseVertexPoints.Last()
                    }));
                //вершины второй кривой
                vertexPoints.AddRange(GetUserVertexPointsBetweenBase(
                    new List<VertexPoint>()
                    {
                        controlPoint.BaseVertexPoints.Last(), 
                        secondNeigborControlLine.BaseVertexPoints.First()
                    }));
                //вершины первой кривой
                vertexPoints.AddRange(GetUserVertexPointsBetweenBase(
                    controlPoint.BaseVertexPoints));
                    
                secondNeigborControlLine.IsBoundary = true;
                
                newBoundaryControlPoint = secondNeigborControlLine;
                
            }            
            else if (firstNeigborControlLine != null && secondNeigborControlLine == null)
            {
                // The end of the path is handled the same way: the previous point becomes the
                // boundary with radius 0 and is rebuilt in place.
                firstNeigborControlLine.CurveParameters.TransitionCreationOptions = 
                    TriangleMeshCache.WithRadius(firstNeigborControlLine.CurveParameters.TransitionCreationOptions, 0);
                ChangeControlPointPosition(firstNeigborControlLine, firstNeigborControlLine.Position);

                vertexPoints.AddRange(GetUserVertexPointsBetweenBase(
                    new List<VertexPoint>()
                    {
                        firstNeigborControlLine.BaseVertexPoints.First(),
                        firstNeigborControlLine.BaseVertexPoints.Last()
                    }));
                    
                //вершины второй кривой
                vertexPoints.AddRange(GetUserVertexPointsBetweenBase(
                    new List<VertexPoint>()
                    {
                        firstNeigborControlLine.BaseVertexPoints.Last(), 
                        controlPoint.BaseVertexPoints.First()
                    }));
                        
                //вершины первой кривой
                vertexPoints.AddRange(GetUserVertexPointsBetweenBase(
                    controlPoint.BaseVertexPoints));
                        
                firstNeigborControlLine.IsBoundary = true;
                        
                newBoundaryControlPoint = firstNeigborControlLine;
            }
            else
            {
                // A lone control point has no neighbour, so nothing is removed.
                return new List<VertexPoint>();
            }
            
            // The collected user vertex points and the removed point's two base vertex points
            // leave their lists before the point itself is removed, Index is renumbered and the
            // alignment is rebuilt; the collected points are returned.
            vertexPoints.ForEach(SortInVertexPoints);
            controlPoint.BaseVertexPoints.ForEach(SortOutVertexPoints);

            ControlPoints.Remove(controlPoint);
            for (int i = 0; i < ControlPoints.Count; i++)
            {
                ControlPoints[i].Index = i;
            }


            RebuildAlignment();
            
            void SortInVertexPoints(VertexPoint vertexPoint) => UserVertexPoints.Remove(vertexPoint);

            void SortOutVertexPoints(VertexPoint vertexPoint) => BaseVertexPoints.Remove(vertexPoint);
            
            
            return vertexPoints;
        }

        /// <summary>
        /// Вычисляет вертикальные кривые и отображаемые кривые траектории.
        /// </summary>
        public void CalculatePresentationCurves()
        {
                // Each node pairs a position in the unrolled profile (X along the path, Z the
                // elevation) with its vertex point, with one node list per trajectory curve.
                List<ValueTuple<TrajectoryCurve, List<ValueTuple<XYZ, VertexPoint>>>>
                    allPresentationNodeCurveTuples = new List<ValueTuple<TrajectoryCurve, List<ValueTuple<XYZ, VertexPoint>>>>();

                // translationVector holds the unrolled length of the curves done so far, so X
                // continues from curve to curve; after curves unrolled to 10 and 5, the third
                // curve's nodes start at X 15.
                XYZ translationVector = XYZ.Zero;
                foreach (var trajectoryCurve in TrajectoryCurves)
                {
                    // User vertex points in the curve's station range are first put back on the
                    // curve in plan from their stored NormalizedParameter.
                    var vertexPoints = GetUserVertexPointsBetweenBase(trajectoryCurve.BoundVertexPoints);
                    foreach (var vertexPoint in vertexPoints)
                    {
                        var positionOnPresentationCurve = trajectoryCurve.Curve.Evaluate(vertexPoint.NormalizedParameter, true);
                        vertexPoint.SetPositionXY(positionOnPresentationCurve.X, positionOnPresentationCurve.Y);
                    }
                    // The nodes are the curve's first bound vertex point, its user vertex points
                    // and its last bound vertex point. Nulls are dropped, and a curve with none
                    // left is skipped.
                    var points = new List<VertexPoint>();
                    points.Add(trajectoryCurve.BoundVertexPoints.FirstOrDefault());
                    points.AddRange(vertexPoints);
                    points.Add(trajectoryCurve.BoundVertexPoints.LastOrDefault());
                    points = points.Where(point => point!= null).ToList();

                    if (!points.Any())
                        continue;

                    // The first node is at X 0 and at its vertex point's Z.
                    List<(XYZ, VertexPoint)> localPresentationNodes =
                        new List<(XYZ, VertexPoint)>() { (new XYZ(0, 0, points.FirstOrDefault().Position.Z), points.FirstOrDefault()) };
                    for (int i = 0; i < points.Count - 1; i++)
                    {
                        // Coincident vertex points are skipped. The difference of projection
                        // parameters is scaled by length over parameter range to give plan
                        // distance, so a step covering 2 of 10 parameter units on a 20-unit curve
                        // is 4 long. Steps that round to 0 at three decimals are skipped.
                        if (points[i].Position.IsAlmostEqualTo(points[i + 1].Position))
                            continue;
                        var startStation = trajectoryCurve.Curve.Project(points[i].Position.Flat(trajectoryCurve.Curve.GetEndPoint(0).Z)).Parameter;
                        var endStation = trajectoryCurve.Curve.Project(points[i + 1].Position.Flat(trajectoryCurve.Curve.GetEndPoint(0).Z)).Parameter;
                        var station = trajectoryCurve.Curve.Length * (endStation - startStation) / (trajectoryCurve.Curve.GetEndParameter(1) - trajectoryCurve.Curve.GetEndParameter(0));
                        if (Math.Round(station, 3).Equals(0))
                            continue;
                        // The next node lies that distance further along X, at its vertex point's
                        // Z.
                        var normalizedStartStation = localPresentationNodes.Last().Item1 + (station * XYZ.BasisX);
                        var endPoint = points[i + 1];
                        localPresentationNodes.Add((normalizedStartStation.Flat(endPoint.Position.Z), endPoint));
                    }
                    List<(XYZ, VertexPoint)> curvePresentationNodeTuples = new List<(XYZ, VertexPoint)>();
                    for (int i = 0; i < localPresentationNodes.Count; i++)
                    {
                        curvePresentationNodeTuples.Add((localPresentationNodes[i].Item1 + translationVector, localPresentationNodes[i].Item2));
                    }
                    
                    allPresentationNodeCurveTuples.Add((trajectoryCurve, curvePresentationNodeTuples));

                    // The shift grows by the plan distance from the curve's first node to its
                    // last.
                    translationVector += curvePresentationNodeTuples.First().Item1.Flat(0)
                        .DistanceTo(curvePresentationNodeTuples.Last().Item1.Flat(0)) * XYZ.BasisX;
                }

                this.VerticalCurves = new List<VerticalCurve>();

                // The first node of the first curve starts the chain; First throws when no curve
                // gave nodes.
                XYZ previousCurvePoint = allPresentationNodeCurveTuples.First().Item2.First().Item1;

                for (int k = 0; k < allPresentationNodeCurveTuples.Count; k++)
                {
                    var associatedPresentationNodeTuples = allPresentationNodeCurveTuples[k].Item2;
                    for (var index = 0; index < associatedPresentationNodeTuples.Count; index++)
                    {
                        // A node with neighbours on both sides in the same curve gets its vertex
                        // curve from CurveCreation.CreateAssociatedVerticalCurve with the three
                        // positions. The first position is replaced by the end of the previous
                        // node's AssociatedCurve when there is one, as in
                        // ChangeControlPointPosition.
                        var neighbourIndices = new List<int> { index - 1, index, index + 1 }.
                            Where(number => number >= 0 && number < associatedPresentationNodeTuples.Count);
                        if (neighbourIndices.Count().Equals(3))
                        {
                            var arrayPoints = neighbourIndices.Select(number => associatedPresentationNodeTuples[number])
                                .Select(node => node.Item1).ToList();
                            XYZ startPositionForFixedEdge =
                                associatedPresentationNodeTuples[index - 1].Item2.AssociatedCurve != null ?
                                    associatedPresentationNodeTuples[index - 1].Item2.AssociatedCurve.GetEndPoint(1) :
                                    associatedPresentationNodeTuples[index - 1].Item1;
                            if (startPositionForFixedEdge != null && arrayPoints.Any())
                            {
                                arrayPoints.RemoveAt(0);
                                arrayPoints.Insert(0, startPositionForFixedEdge);
                            }

                            CurveCreation.CreateAssociatedVerticalCurve(arrayPoints, associatedPresentationNodeTuples[index].Item2);
                        }
                        else if (neighbourIndices.Count().Equals(2) && neighbourIndices.Contains(index) && neighbourIndices.Contains(index - 1))
                        {
                            (TrajectoryCurve, List<(XYZ, VertexPoint)>) nextPresentationNodeCurveTuple =
                                k + 1 < allPresentationNodeCurveTuples.Count ?
                                    allPresentationNodeCurveTuples[k + 1] :
                                    (null, new List<(XYZ, VertexPoint)>());
                            // The last node of a curve looks ahead to the first node of the next
                            // trajectory curve that is not at its own position; on the last curve
                            // it gets no new vertex curve.
                            if (nextPresentationNodeCurveTuple.Item1 == null || !nextPresentationNodeCurveTuple.Item2.Any())
                                continue;

                            var currentNode = associatedPresentationNodeTuples[index];
                            var nextPoint = nextPresentationNodeCurveTuple.Item2
                                .FirstOrDefault(node => !node.Item1.IsAlmostEqualTo(currentNode.Item1)).Item1;

                            // An Arc with a positive radius is rebuilt by CreateArcWithFixedRadius
                            // through the previous position (or the previous curve's end), this
                            // node and the look-ahead point. Any other type goes to
                            // CreateAssociatedVerticalCurve, and an Arc with radius 0 or less
                            // keeps its current AssociatedCurve.
                            var curveParameters = currentNode.Item2.CurveParameters;
                            if (curveParameters.CurveType.Equals(AssociatedSpiralType.Arc) &&
                                curveParameters.TransitionCreationOptions.Radius > 0d)
                            {
                                var arcPoints = new List<XYZ>
                                {
                                    associatedPresentationNodeTuples[index - 1].Item1, currentNode.Item1, nextPoint
                                };
                                XYZ startPositionForFixedEdge =
                                    associatedPresentationNodeTuples[index - 1].Item2.AssociatedCurve != null ?
                                        associatedPresentationNodeTuples[index - 1].Item2.AssociatedCurve.GetEndPoint(1) :
                                        associatedPresentationNodeTuples[index - 1].Item1;
                                if (startPositionForFixedEdge != null && arcPoints.Any())
                                {
                                    arcPoints.RemoveAt(0);
                                    arcPoints.Insert(0, startPositionForFixedEdge);
                                }

                                currentNode.Item2.AssociatedCurve = CurveCreation.CreateArcWithFixedRadius(arcPoints,
                                    curveParameters.TransitionCreationOptions.Radius, out _, out _, out _);
                            }
                            else if (!curveParameters.CurveType.Equals(AssociatedSpiralType.Arc))
                            {
                                CurveCreation.CreateAssociatedVerticalCurve(
                                    new List<XYZ>
                                    {
                                        associatedPresentationNodeTuples[index - 1].Item1, currentNode.Item1, nextPoint
                                    },
                                    currentNode.Item2);
                            }
                        }
                    }

                    // Vertex curves shorter than ShortCurveTolerance are discarded, so they
                    // neither become profile curves nor break the chain.
                    foreach (var presentationNode in associatedPresentationNodeTuples.Where(node =>
                                 node.Item2.AssociatedCurve != null &&
                                 node.Item2.AssociatedCurve.Length < GeometrySettings.ShortCurveTolerance))
                    {
                        presentationNode.Item2.AssociatedCurve = null;
                    }

                    // The chain runs from previousCurvePoint through each following node. A node
                    // with a vertex curve adds a connecting line to the curve's start, unless it
                    // is too short, and then the curve itself, and the chain continues from the
                    // curve's end. A node without one adds a straight line to it unless it lies
                    // within ShortCurveTolerance. The first node of a curve is never a target,
                    // because the loop reads node i + 1.
                    var localVerticalCurves = new List<VerticalCurve>();
                    for (var i = 0; i < associatedPresentationNodeTuples.Count - 1; i++)
                    {
                        if (associatedPresentationNodeTuples[i + 1].Item2.AssociatedCurve != null)
                        {
                            if (previousCurvePoint.DistanceTo(associatedPresentationNodeTuples[i + 1].Item2.AssociatedCurve.GetEndPoint(0)) >= GeometrySettings.ShortCurveTolerance)
                            {
                                localVerticalCurves.Add(new VerticalCurve(Line.CreateBound(previousCurvePoint, associatedPresentationNodeTuples[i + 1].Item2.AssociatedCurve.GetEndPoint(0)),
                                    null));
                            }
                            localVerticalCurves.Add(new VerticalCurve(associatedPresentationNodeTuples[i + 1].Item2.AssociatedCurve, associatedPresentationNodeTuples[i + 1].Item2.MultiJSONCurve));
                            previousCurvePoint = associatedPresentationNodeTuples[i + 1].Item2.AssociatedCurve.GetEndPoint(1);
                            continue;
                        }

                        if (previousCurvePoint.DistanceTo(associatedPresentationNodeTuples[i + 1].Item1) < GeometrySettings.ShortCurveTolerance)
                            continue;

                        localVerticalCurves.Add(
                            new VerticalCurve(
                                Line.CreateBound(previousCurvePoint, associatedPresentationNodeTuples[i + 1].Item1),
                                null));
                        previousCurvePoint = associatedPresentationNodeTuples[i + 1].Item1;
                    }

                    if (!localVerticalCurves.Any())
                        continue;

                    this.VerticalCurves.AddRange(localVerticalCurves);
                }
                
                // GetVerticalScanLine needs at least one vertical curve.
                ScanLine = this.GetVerticalScanLine();

                // The sample parameters are 0 and 1, every tessellation point of the profile
                // (whose X is a station) and every tessellation point of the plan curves. Only
                // distinct values from 0 to 1 are kept, compared exactly.
                var stations = new ConcurrentBag<double> { 0d, 1d };
                Parallel.ForEach(this.VerticalCurves.SelectMany(verticalCurve => verticalCurve.Curve.Tessellate()),
                    point => AddVerticalCurveStation(stations, point));
                Parallel.ForEach(this.TrajectoryCurves.SelectMany(trajectoryCurve => trajectoryCurve.Curve.Tessellate()),
                    point => AddTrajectoryCurveStation(stations, point));
                var orderedStations = stations.OrderBy(station => station).Distinct()
                    .Where(station => station >= 0d && station <= 1d);
                // Each parameter is turned into a 3D point in parallel. SetPresentationCurves
                // sorts by Parameter itself, so the bag's enumeration order does not matter.
                var sampledPoints = new ConcurrentBag<SampledPoint>();
                Parallel.ForEach(orderedStations, station => AddSampledPoint(sampledPoints, station));
                sampledPoints = new ConcurrentBag<SampledPoint>(
                    sampledPoints.OrderBy(sampledPoint => sampledPoint.Parameter));
                Parallel.ForEach(this.TrajectoryCurves,
                    trajectoryCurve => SetPresentationCurves(trajectoryCurve, sampledPoints));
        }
        

        /// <summary>
        /// Adds the normalized parameter of a point of the unrolled profile, whose X is its station.
        /// </summary>
        private void AddVerticalCurveStation(ConcurrentBag<double> stations, XYZ point)
        {
            // The profile point's X is its distance along the path, so it is used as a station.
            stations.Add(this.GetNormalizedParameterByTrajectory(point.X));
        }

        /// <summary>
        /// Adds the normalized parameter of a point of the plan path.
        /// </summary>
        private void AddTrajectoryCurveStation(ConcurrentBag<double> stations, XYZ point)
        {
            // The plan point is projected onto the nearest trajectory curve to get its parameter.
            stations.Add(this.GetNormalizedParameterByTrajectory(point));
        }

        /// <summary>
        /// Adds the point of the alignment (plan position at its profile elevation) at the normalized
        /// parameter; Distance holds its station.
        /// </summary>
        private void AddSampledPoint(ConcurrentBag<SampledPoint> sampledPoints, double normalizedParameter)
        {
            var point = this.GetPointByNormalizatedParameter(normalizedParameter, out _);
            // Parameters with no plan point are skipped.
            if (point == null)
                return;
            sampledPoints.Add(new SampledPoint
            {
                Point = point,
                Distance = this.GetStationByNormalizatedParameter(normalizedParameter),
                Parameter = normalizedParameter
            });
        }

        /// <summary>
        /// The presentation curves of a trajectory curve: lines through the sampled points whose
        /// stations lie on it, in order; pieces shorter than ShortCurveTolerance are skipped.
        /// </summary>
        private void SetPresentationCurves(TrajectoryCurve trajectoryCurve, IEnumerable<SampledPoint> sampledPoints)
        {
            // Points whose station lies up to ShortCurveTolerance beyond either end of the curve
            // are taken as well, so neighbouring curves share their joint points.
            var points = sampledPoints
                .Where(sampledPoint => sampledPoint.Distance >= trajectoryCurve.StartStation - GeometrySettings.ShortCurveTolerance &&
                                       sampledPoint.Distance <= trajectoryCurve.EndStation + GeometrySettings.ShortCurveTolerance)
                .OrderBy(sampledPoint => sampledPoint.Parameter)
                .Select(sampledPoint => sampledPoint.Point)
                .ToList();
            var presentationCurves = new List<Curve>();
            for (var i = 1; i < points.Count; i++)
            {
                // Each line starts at the end of the previous line. A point closer than
                // ShortCurveTolerance to that start is skipped and the next line bridges over it;
                // fewer than two points give no line.
                var start = presentationCurves.LastOrDefault()?.GetEndPoint(1) ?? points[0];
                if (start.DistanceTo(points[i]) >= GeometrySettings.ShortCurveTolerance)
                    presentationCurves.Add(Line.CreateBound(start, points[i]));
            }
            trajectoryCurve.PresentationCurves = presentationCurves;
        }

        /// <summary>
        /// Вычисляет сегменты трассы.
        /// </summary>
        public void CreateAlignmentSegments()
        {
            // The Guid pairs of highlighted segments are taken from the old list, which the query
            // still holds after Segments is replaced. A rebuilt segment between the same two
            // vertex points, in either order, therefore stays highlighted.
            var selectedSegmentsTrajectoryCurveIds = this.Segments.Where(s => s.IsHighlighted).Select(s => s.BaseGuids);
            this.Segments = new List<AlignmentSegment>();

            int index = 0;
            foreach (var trajectoryCurve in this.TrajectoryCurves)
            {
                // A curve's nodes are its two bound vertex points with its user vertex points
                // between them, and each pair of neighbours gives one segment. Pairs are measured
                // by projection parameters at the curve's start height, and pairs that cannot be
                // projected are skipped.
                var controlPoints = new List<VertexPoint>() { trajectoryCurve.BoundVertexPoints.First() };
                var vertexPoints = GetUserVertexPointsBetweenBase(trajectoryCurve.BoundVertexPoints);
                controlPoints.AddRange(vertexPoints);
                controlPoints.Add(trajectoryCurve.BoundVertexPoints.Last());

                var elevation = trajectoryCurve.Curve.GetEndPoint(0).Z;
                var trajectoryCurvePresentationCurves = trajectoryCurve.PresentationCurves.ToLines();
                for (var i = 0; i < controlPoints.Count - 1; i++)
                {
                    var startStation = trajectoryCurve.Curve.Project(controlPoints[i].Position.Flat(elevation))?.Parameter;
                    var endStation = trajectoryCurve.Curve.Project(controlPoints[i + 1].Position.Flat(elevation))?.Parameter;
                    
                    if(!startStation.HasValue || !endStation.HasValue)
                        continue;

                    var lineSegmentsForAlignmentCurve = new List<Curve>();
                    // With user vertex points, a presentation line belongs to the first pair whose
                    // parameter range contains the projection of its midpoint, and it leaves the
                    // pool so that no later pair takes it again. With only the bound pair, all
                    // lines go to one segment. A pair with no lines makes no segment and does not
                    // advance index.
                    if (controlPoints.Count > 2)
                    {
                        foreach (var presentationCurve in trajectoryCurvePresentationCurves)
                        {
                            var currentStation = trajectoryCurve.Curve.Project(
                                presentationCurve.Evaluate(0.5, true).Flat(elevation))?.Parameter;
                            if (!currentStation.HasValue)
                                continue;

                            if (startStation <= currentStation && currentStation <= endStation)
                            {
                                lineSegmentsForAlignmentCurve.Add(presentationCurve);
                            }
                        }
                        lineSegmentsForAlignmentCurve.ForEach(x => trajectoryCurvePresentationCurves.Remove(x));
                    }
                    else if (controlPoints.Count.Equals(2))
                    {
                        lineSegmentsForAlignmentCurve.AddRange(trajectoryCurvePresentationCurves);
                    }

                    if (!lineSegmentsForAlignmentCurve.Any())
                        continue;
                    
                    var associatedControlPointIds= new List<Guid>(){controlPoints[i].Guid, controlPoints[i + 1].Guid};
                    // Index counts segments across all trajectory curves, and Slope is computed
                    // from the segment's own lines.
                    var segment = new AlignmentSegment(associatedControlPointIds, lineSegmentsForAlignmentCurve)
                    {
                        IsHighlighted = selectedSegmentsTrajectoryCurveIds.Any(ids =>
                            ids.OrderBy(i => i).SequenceEqual(associatedControlPointIds.OrderBy(i => i))),
                        Index = index,
                        TrajectoryCurveGuid = trajectoryCurve.Guid,
                        Slope = CalculateSlope(lineSegmentsForAlignmentCurve)
                    };
                    this.Segments.Add(segment);
                    index++;
                }
            }
        }

        /// <summary>
        /// Все кривые траектории на основе <see cref="TrajectoryCurve.PresentationCurves"/>.
        /// </summary>
        public List<Curve> GetPresentationCurves()
        {
            return this.TrajectoryCurves.SelectMany(tc => tc.PresentationCurves).ToList();
        }

        /// <summary>
        /// Вычисляет уклон сегмента.
        /// </summary>
        public double CalculateSlope(IEnumerable<GeometryObject> segmentPresentationCurves)
        {
            // No curves give 0. The plan length sums the distances between consecutive
            // tessellation points at Z 0, including gaps between curves, and the height is the
            // first point's Z minus the last's, so a falling segment is positive: Z 10 to 8 over
            // 100 gives 0.02. A zero plan length gives infinity or NaN.
            if (!segmentPresentationCurves.Any())
                return 0d;
            
            var curves = segmentPresentationCurves.OfType<Curve>();
            var tessellatedPoints = curves.SelectMany(curve => curve.Tessellate()).ToList();
            var projectedPoints = tessellatedPoints.Select(pointAtCurve => pointAtCurve.Flat(0)).ToList();

            var length = 0d;
            for (var i = 0; i < projectedPoints.Count - 1; i++)
            {
                length += projectedPoints[i].DistanceTo(projectedPoints[i + 1]);
            }

            var height = tessellatedPoints.First().Z - tessellatedPoints.Last().Z;
            var slope = height / length;
            return slope;
        }
        
        /// <summary>
        /// Создает линию для сканирования высоты кривых траектории.
        /// </summary>
        public Line GetVerticalScanLine()
        {
            Line verticalScanLine = null;
            
            // The line runs at Z 0 from the start of the first profile curve to the end of the
            // last. When these are closer than ShortCurveTolerance, the end is pushed on by that
            // tolerance along their direction so that Line.CreateBound gets a long enough line.
            // The profile must have at least one curve.
            if (VerticalCurves.First().Curve.GetEndPoint(0).Flat(0).DistanceTo(VerticalCurves.Last().Curve.GetEndPoint(1).Flat(0)) >= GeometrySettings.ShortCurveTolerance)
            {
                verticalScanLine = Line.CreateBound(VerticalCurves.First().Curve.GetEndPoint(0).Flat(0), VerticalCurves.Last().Curve.GetEndPoint(1).Flat(0));
            }
            else
            {
                var d = (VerticalCurves.Last().Curve.GetEndPoint(1).Flat(0) - VerticalCurves.First().Curve.GetEndPoint(0).Flat(0)).Normalize();
                verticalScanLine = Line.CreateBound(VerticalCurves.First().Curve.GetEndPoint(0).Flat(0), VerticalCurves.Last().Curve.GetEndPoint(1).Flat(0) + d * GeometrySettings.ShortCurveTolerance);
            }

            var verticalScanLine2 = verticalScanLine;
            
            return verticalScanLine2;
        }


        /// <summary>
        /// Перевернуть трассу.
        /// </summary>
        public void Flip()
        {
            // Every vertex point is mirrored: its associated curve is reversed, station s becomes
            // TrajectoryLength minus s, and parameter p becomes 1 minus p. With length 100,
            // station 30 becomes 70 and parameter 0.25 becomes 0.75.
            var allVertexPoints = this.GetAllVertexPoints();
            foreach (var vertexPoint in allVertexPoints)
            {
                vertexPoint.AssociatedCurve = vertexPoint.AssociatedCurve?.CreateReversed();
                vertexPoint.Station = TrajectoryLength - vertexPoint.Station;
                vertexPoint.NormalizedParameter = 1 - vertexPoint.NormalizedParameter;
            }
            this.SortAllVertexPointsCollections();

            // The control points are reversed with their curves and renumbered. Each pair of base
            // vertex points is re-sorted by the mirrored parameter, so the first entry is again
            // the one at 0. IsBoundary stays on the same objects, which are still the two ends.
            this.ControlPoints = Enumerable.Reverse(ControlPoints).ToList();
            for (int i = 0; i < ControlPoints.Count; i++)
            {
                this.ControlPoints[i].AssociatedCurve = ControlPoints[i].AssociatedCurve?.CreateReversed();
                this.ControlPoints[i].Index = i;
                this.ControlPoints[i].BaseVertexPoints = ControlPoints[i].BaseVertexPoints.
                    OrderBy(x => x.NormalizedParameter).ToList();
            }
            // The rebuild derives the trajectory curves in the new direction.
            RebuildAlignment();
        }


        #endregion
    }
}
