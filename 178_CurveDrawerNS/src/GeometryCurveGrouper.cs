/*
 * Indexes geometry objects by their runtime type, wrapping each curve and polyline as a candidate
 * and dropping other kinds, then answers nearest-geometry queries for a point. With a reference
 * geometry, only other candidates of its type whose measure matches are considered; with none,
 * every candidate is. Each candidate's distance is taken from its projection of the point, and the
 * smallest positive distance wins. GetAllCurves flattens the candidates' curves into one list.
 */
using Autodesk.Revit.DB;
using CurveDrawerNS.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed partial class GeometryCurveGrouper
{
    private readonly IDictionary<Type, IList<ReflectionCandidate>> candidatesByType;
    
    public GeometryCurveGrouper(IList<GeometryObject> geometries)
    {
        
        // A type whose objects are neither curves nor polylines still gets a key, but its list is
        // empty.
        candidatesByType =
            geometries
                .GroupBy(geometry => geometry.GetType())
                .ToDictionary(group => group.Key,
                    CreateCandidates);
    }

    private ReflectionCandidate CreateCandidate(GeometryObject geometry)
    {
        ReflectionCandidate candidate;
        switch (geometry)
        {
            case Curve curve:
                candidate = new CurveProjectionTarget(curve);
                break;
            case PolyLine polyLine:
                candidate = new PolyLineCurveProvider(polyLine);
                break;
            default:
                candidate = null;
                break;
        }
        return candidate;
    }

    public GeometryObject FindNearestPoint(GeometryObject geometry, XYZ point)
    {
        GeometryObject result;
        if (geometry == null)
        {
            // A null reference searches every candidate of every type.
            result = FindNearest(point);
        }
        else
        {
            IList<ReflectionCandidate> candidates;
            // The lookup uses the exact runtime type, so a Line is compared only with other Lines
            // and never with Arcs.
            bool found = candidatesByType.TryGetValue(geometry.GetType(), out candidates);
            if (!found)
            {
                result = null;
            }
            else
            {
                ReflectionCandidate element = CreateCandidate(geometry);
                bool missing = element == null;
                if (missing)
                {
                    result = null;
                }
                else
                {
                    try
                    {
                        // Candidates with no projection, or at distance zero, are dropped, so
                        // geometry whose projection lands exactly on the point is skipped;
                        // IsComparable has already removed the reference itself.
                        List<(ReflectionCandidate, double?)> measured = candidates
                            .Where(candidate => IsComparable(element, candidate))
                            .Select(candidate => Measure(candidate, point))
                            .Where(pair => pair.Item2.HasValue)
                            .Where(pair => pair.Item2.Value > 0)
                            .ToList();
                        bool empty = !measured.Any();
                        if (empty)
                        {
                            result = null;
                        }
                        else
                        {
                            // Takes the smallest distance and keeps the earlier candidate on ties:
                            // for distances 2.5, 1.2 and 1.2, the first 1.2 is returned.
                            result = measured
                                .Aggregate((best, next) => next.Item2 < best.Item2 ? next : best)
                                .Item1
                                .GetGeometry();
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception during comparison or projection gives null instead of
                        // propagating.
                        result = null;
                    }
                }
            }
        }
        return result;
    }

    private GeometryObject FindNearest(XYZ point)
    {
        // Uses the same filtering and choice as FindNearestPoint, but across all types and with no
        // measure check.
        List<(ReflectionCandidate, double?)> measured = candidatesByType.Values
            .SelectMany(candidates => candidates)
            .Select(candidate => Measure(candidate, point))
            .Where(pair => pair.Item2.HasValue)
            .Where(pair => pair.Item2.Value > 0)
            .ToList();
        GeometryObject result;
        bool empty = !measured.Any();
        if (empty)
        {
            result = null;
        }
        else
        {
            result = measured
                .Aggregate((best, next) => next.Item2 < best.Item2 ? next : best)
                .Item1
                .GetGeometry();
        }

        return result;
    }

    public IList<Curve> GetAllCurves()
    {
        // Only curve and polyline candidates contribute, because other objects never became
        // candidates.
        IList<Curve> curves = candidatesByType
            .SelectMany(pair => pair.Value.SelectMany(GetCurves))
            .ToList();
        return curves;
    }

    private IList<ReflectionCandidate> CreateCandidates(IGrouping<Type, GeometryObject> group)
    {
        return group
            .Select(CreateCandidate)
            .Where(candidate => candidate != null)
            .ToList();
    }

    /// <summary>
    /// Whether a candidate compares with the given one: another geometry of the same measure.
    /// </summary>
    private bool IsComparable(ReflectionCandidate element, ReflectionCandidate candidate)
    {
        return !ReferenceEquals(candidate.GetGeometry(), element.GetGeometry())
            && Math.Abs(candidate.GetMeasure() - element.GetMeasure()) < 1e-06;
    }

    /// <summary>
    /// The candidate with its distance to the point (through its projection); none when it has
    /// no projection of the point.
    /// </summary>
    private (ReflectionCandidate, double?) Measure(ReflectionCandidate candidate, XYZ point)
    {
        var projected = candidate.ProjectPoint(point);
        return (candidate, projected?.DistanceTo(point));
    }

    private IList<Curve> GetCurves(ReflectionCandidate candidate) => candidate.GetCurves();
}
