/*
 * Holds a chain of curve segments built from environment curve elements and keeps their curves and
 * vertex points in step as segment origins move. The constructor turns each element into a
 * TrajectoryCurve, makes one CurveDrawingState per chain point, then gives each segment two vertex
 * points stamped with a running station. UpdateSegment moves one segment's origin and rebuilds the
 * curves of that segment and its direct neighbours, each from its three surrounding points.
 * UpdateAll runs it over every segment and redraws the markers only on the last call. The length
 * field also serves as the height given to segments left without a curve.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;
using CurveDrawerNS.Misc;
using RevitWPFConnector.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

// ReSharper disable once CheckNamespace
internal sealed partial class CurveChain
{
    #region Fields

    /// <summary>
    /// Set by the constructor to the Z of the first element's original start point; UpdateSegment
    /// reads it through GetLength as the Z for vertex points of segments that have no curve.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double length = 0;

    /// <summary>
    /// Current trajectory CurveElements
    /// </summary>
    public IList<EnvCurveElement> Elements = new List<EnvCurveElement>();

    /// <summary>
    /// Current trajectory Curves
    /// </summary>
    public List<CurveDrawingState> Segments = new List<CurveDrawingState>();

    /// <summary>
    /// Current trajectory points
    /// </summary>
    public List<VertexPoint> VertexPoints = new List<VertexPoint>();

    /// <summary>
    /// Current trajectory curve elements
    /// </summary>
    public List<TrajectoryCurve> TrajectoryCurves = new List<TrajectoryCurve>();

    #endregion

    #region Constructors

    /// <summary>
    /// Empty chain used by Clone, which fills the lists itself.
    /// </summary>
    public CurveChain()
    {
    }

    public CurveChain(IList<EnvCurveElement> curveElements)
    {
        Elements = curveElements;
        SetLength(curveElements.FirstOrDefault().OriginalCurve.GetEndPoint(0).Z);
        TrajectoryCurves = curveElements.Select(curveElement => new TrajectoryCurve(curveElement)).ToList();
        // Segments are built from TrajectoryCurves and vertices from Segments, so this order must
        // hold.
        InitializeSegments();
        InitializeVertices();
    }

    #endregion

    #region Initialization

    /// <summary>
    /// One segment per point of the chain: the start of the first curve and the end of each curve,
    /// in order; a segment's own curve is built later from its neighbours.
    /// </summary>
    private void InitializeSegments()
    {
        // Null curves are dropped before segments are made, so they add no chain point.
        var curves = TrajectoryCurves.Select(x => x.Curve).Where(x => x != null).ToList();
        Segments = new List<CurveDrawingState>();
        if (!curves.Any())
            return;
        // The first segment sits at the start of the first curve and each later one at a curve's
        // end, so three curves give four segments.
        Segments.Add(new CurveDrawingState(curves.First().GetEndPoint(0)));
        foreach (var curve in curves)
            Segments.Add(new CurveDrawingState(curve.GetEndPoint(1)));
    }

    /// <summary>
    /// Each segment gets two vertex points at its origin, the ends of its curve-to-be; the chain's
    /// vertex points are all of them, numbered by station along the chain.
    /// </summary>
    private void InitializeVertices()
    {
        VertexPoints = new List<VertexPoint>();
        // Station is the running straight-line distance between consecutive origins, whatever the
        // curve shape: origins (0,0,0) then (3,4,0) give stations 0 and 5.
        double station = 0;
        XYZ previous = null;
        foreach (var segment in Segments)
        {
            var origin = segment.GetOrigin();
            if (previous != null)
                station += previous.DistanceTo(origin);
            previous = origin;
            // Both vertex points share one origin and station; with four segments the chain holds
            // eight vertex points.
            var points = new List<VertexPoint> { new VertexPoint(origin) { Station = station }, new VertexPoint(origin) { Station = station } };
            segment.SetVertexPoints(points);
            VertexPoints.AddRange(points);
        }
    }

    /// <summary>
    /// Moves each segment's marker to its origin and curve.
    /// </summary>
    private void Refresh()
    {
        // Segments without a plane are skipped by the null-conditional call.
        foreach (var segment in Segments)
            segment.GetPlane()?.ShowMarkerAt(segment.GetOrigin(), segment.GetCurve());
    }

    #endregion

    #region Public Methods

    public double GetLength()
    {
        return length;
    }

    public void SetLength(double value)
    {
        length = value;
    }

    /// <summary>
    /// Changes the curve with the given parameter.
    /// </summary>
    public void UpdateSegment(CurveDrawingState curve, XYZ point, bool refreshOnly)
    {
        // Any exception ends the update silently, leaving the steps already applied in place.
        try
        {
            // The origin is set before neighbours are read, so rebuilt curves see the new
            // position.
            curve.SetOrigin(point);
            var curveIndex = this.Segments.IndexOf(curve);
            // Indices of the moved segment and its neighbours, with -1 for a missing side, which
            // the filter below drops; for segment 0 of four this yields segments 0 and 1.
            var tempCurveIndex = curveIndex.Equals(0) ? -1 : curveIndex - 1;
            var tempCurveIndex2 = curveIndex.Equals(this.Segments.Count - 1) ? -1 : curveIndex + 1;
            IEnumerable<CurveDrawingState> otherCurves = new List<int> { tempCurveIndex, curveIndex, tempCurveIndex2 }
                .Where(b => b >= 0 && b < this.Segments.Count).Select(this.SegmentAt);
            foreach (var item in otherCurves)
            {
                curveIndex = this.Segments.IndexOf(item);
                // A curve is rebuilt only when all three neighbour indices are valid, so the first
                // and last segments of the chain keep their current curve here.
                var neighbours = new List<int> { curveIndex - 1, curveIndex, curveIndex + 1 }
                    .Where(this.IsValidIndex).Select(this.NeighbourAt);
                if (neighbours.Count().Equals(3))
                {
                    // The first of the three points is the end of the previous segment's curve, or
                    // its origin if it has none, passed through Flat(0); the other two are this
                    // segment's origin and the next segment's origin.
                    var prevPoint = Segments[curveIndex - 1].GetCurve() != null ? Segments[curveIndex - 1].GetCurve().GetEndPoint(1).Flat(0) : Segments[curveIndex - 1].GetOrigin().Flat(0);
                    var points = neighbours.Select(x => x.GetOrigin()).ToList();
                    if (prevPoint != null && points.Count > 0)
                    {
                        points.RemoveAt(0);
                        points.Insert(0, prevPoint);
                    }

                    item.SetCurve(CurveBuilder.BuildCurve(points, item.CurveSettings));
                }

                // An arc with zero radius is treated as having no curve.
                if (item.CurveSettings.CurveType.Equals(AssociatedSpiralType.Arc) &&
                    item.CurveSettings.InscribedCreationOptions.Radius.Equals(0))
                {
                    item.SetCurve(null);
                }

                // Curve-less segments are shown and their vertex points get Z = GetLength; both
                // are then given the elevation midway between the first and last vertex point's Z.
                if (item.GetCurve() == null)
                {
                    item.SetVisible(true);
                    item.GetVertexPoints().ForEach(x =>
                    {
                        var pos = x.Position;
                        x.SetPosition(new XYZ(pos.X, pos.Y, GetLength()));
                    });

                    var midHeight = (item.GetVertexPoints().First().Position.Z + item.GetVertexPoints().Last().Position.Z) / 2;
                    item.GetVertexPoints().ForEach(x => x.SetElevation(midHeight));
                }
                else
                {
                    // With a curve, the segment is hidden and its two vertex points take the X and
                    // Y of the curve's start and end, while their Z is not passed.
                    item.SetVisible(false);
                    for (var i = 0; i < 2; i++)
                    {
                        var currentPoint = item.GetCurve().GetEndPoint(i);
                        item.GetVertexPoints()[i].SetPositionXY(currentPoint.X, currentPoint.Y);
                    }
                }
            }

            // When true, markers are redrawn after the update; UpdateAll passes true only for the
            // last segment, so Refresh runs once per pass.
            if (refreshOnly)
            {
                Refresh();
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Refreshes the elements associated with given trajectory curves.
    /// </summary>
    public void UpdateAll()
    {
        // Each segment is updated at its current origin, so only curves and vertex points are
        // recomputed.
        for (var i = 0; i < Segments.Count; i++)
        {
            UpdateSegment(Segments[i], Segments[i].GetOrigin(), i.Equals(Segments.Count - 1));
        }
    }

    public CurveChain Clone()
    {
        // The copy gets duplicated segments, vertex points and trajectory curves, but its Elements
        // list stays empty.
        CurveChain trajectoryData = new CurveChain();

        trajectoryData.SetLength(GetLength());
        trajectoryData.Segments = Segments.Select(x => x.Duplicate()).ToList();
        trajectoryData.VertexPoints = VertexPoints.Select(x => x.Clone()).ToList();
        trajectoryData.TrajectoryCurves = TrajectoryCurves.Select(x => x.Clone()).ToList();

        return trajectoryData;
    }
    public string Describe()
    {
        // Segment texts are joined by '|', so three segments give "a|b|c".
        return string.Join("|", Segments.Select(x => x.ToString()));
    }

    #endregion Public Methods

    private CurveDrawingState SegmentAt(int x)
    {
        return this.Segments[x];
    }

    /// <summary>
    /// Keeps NeighbourAt away from the -1 and Count indices at the chain's ends.
    /// </summary>
    private bool IsValidIndex(int x)
    {
        return x >= 0 && x < this.Segments.Count;
    }
    private CurveDrawingState NeighbourAt(int x)
    {
        return this.Segments[x];
    }
}
