/*
 * Stores alignment data on a Revit element through extensible storage and reads it back. SetData
 * makes sure the schema exists and writes the cross sections and boundary loops into one entity as
 * JSON strings. It then computes reference surface points from the alignment and hands them to the
 * external points storage. The getters look up the schema, entity and field in turn, deserialize
 * the content, and return an empty list when any step is missing or throws. The contour methods
 * build plan-view outlines of the reference surface, either from side edges or from planar solid
 * faces, and clean each one with a Clipper union.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using AlignmentCreator.Common.Data.Entities;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data.Serizlization;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using AlignmentCreator.Geometry.Curves;
using Clipper2Lib;
using Newtonsoft.Json;
using UltimateTopographyEditTool.StaticClasses.PublicExternalPointsStorageNS;

namespace AlignmentCreator.Storages;
using CrossSection = AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection; // the tool's cross section, not the global CrossSection namespace of another part

public static class AlignmentStorage
{
    /// <summary>
    /// Schema.Lookup uses this GUID to find stored data, so changing it leaves entities already
    /// saved on elements unreachable by the getters.
    /// </summary>
    public static Guid CrossSectionsStorageGuid = new Guid("C2E53B45-2A07-46D4-9787-FB855A79C7E9");
    public static Guid MatchReferenceSurfacePointsSchemaGuid = new Guid("C2E53B45-2A07-46D4-9787-FB855A79C7E9");
    
    #region SetData

    /// <summary>
    /// Each call builds a fresh entity that sets only Sections and BoundaryLoops, replacing
    /// whatever entity of this schema the element held. SetMatchReferenceSurfacePoints runs
    /// afterwards whether or not this write succeeded.
    /// </summary>
    public static void SetData(
        Element element, 
        EnvAlignment envAlignment, 
        List<List<XYZ>> geometryLoops)
    { 
        if (element?.IsValidObject != true)
            return;

        var doc = element.Document;
        var schema = Schema.Lookup(CrossSectionsStorageGuid);
        if (schema == null)
        {
            // The code starts a transaction only when the document is not already modifiable.
            // Inside a caller's open transaction, the schema is built there, and committing is
            // left to that caller.
            Transaction transaction = new Transaction(doc);
            if (!doc.IsModifiable)
            {
                transaction.Start("EnvAlignment");
            }
            var schemaBuilder = new SchemaBuilder(CrossSectionsStorageGuid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.AddSimpleField("Sections", typeof(string));
            schemaBuilder.AddSimpleField("BoundaryLoops", typeof(string));
            schemaBuilder.AddSimpleField("ReferenceSurfacePoints", typeof(string));
            schemaBuilder.AddSimpleField("MatchReferenceSurfacePoints", typeof(string));
            schemaBuilder.SetSchemaName("EnvAlignmentV2");            
            schema = schemaBuilder.Finish();
            if (transaction.HasStarted())
            {
                transaction.Commit();
            }
        }

        try
        {
            Transaction transaction = new Transaction(doc);
            if (!doc.IsModifiable)
            {
                transaction.Start("EnvAlignment");
            }
            var entity = new Entity(schema);
            var sectionsField = schema.GetField("Sections");
            if (sectionsField?.IsValidObject == true)
            {
                // Cross sections are wrapped in serialization types before being written to JSON.
                // GetCrossSections reads them back as SerializationCrossSections, so both sides
                // must agree on that shape.
                entity.Set(sectionsField, JsonConvert.SerializeObject(new SerializationCrossSections(envAlignment.CrossSections.Select(_ => new SerializationCrossSection(_))), Formatting.None));
            }
            var boundaryLoopsField = schema.GetField("BoundaryLoops");
            if (boundaryLoopsField?.IsValidObject == true)
            {
                // Each point is stored as its string form, and GetBoundaryLoops parses it back
                // with the string-to-point conversion (ToXYZ). Both ends must keep the same format.
                var boundaryLoopStrings = geometryLoops.Select(loop => loop.Select(_ => _.ToString()!).ToList()).ToList();
                var content = JsonConvert.SerializeObject(boundaryLoopStrings);
                entity.Set(boundaryLoopsField, content);
            }
            element.SetEntity(entity);
            if (transaction.HasStarted())
            {
                transaction.Commit();
            }
        }
        catch (Exception e)
        {
        }

        // This runs after the entity transaction has been committed, and it opens its own
        // transaction when one is needed.
        SetMatchReferenceSurfacePoints(element, 
            envAlignment);
    }
    
    /// <summary>
    /// Sections with a non-default profile are linked again to a FamilySymbol in the element's
    /// document. A section is dropped when its symbol id is null or invalid, when the id no longer
    /// gives a valid FamilySymbol, or when the factory returns no profile. Default-profile sections
    /// are kept as they were stored.
    /// </summary>
    public static List<CrossSection> GetCrossSections(Element element)
    {
        try
        {
            if (element?.IsValidObject != true)
                return new List<CrossSection>();

            var schema = Schema.Lookup(CrossSectionsStorageGuid);
            if (schema is not { IsValidObject: true })
                return new List<CrossSection>();

            var entity = element.GetEntity(schema);
            if (entity?.IsValidObject != true)
                return new List<CrossSection>();

            var sectionsField = schema.GetField("Sections");
            if (sectionsField?.IsValidObject != true)
                return new List<CrossSection>();
            
            string content = entity.Get<string>(sectionsField);
            // A missing or malformed JSON string throws here, and the catch then turns that into
            // an empty list.
            var sectionList = (SerializationCrossSections)JsonConvert.DeserializeObject(content, typeof(SerializationCrossSections));

            List<CrossSection> list = new List<CrossSection>();

            foreach (var section in sectionList!.GetCrossSections())
            {
                if (section.Profile.IsDefaultProfile == false)
                {
                    FamilySymbol? profileLine = null;
                    if (section.Profile.SymbolId != null &&
                        section.Profile.SymbolId.Equals(ElementId.InvalidElementId) == false)
                    {
                        profileLine = element.Document.GetElement(section.Profile.SymbolId) as FamilySymbol;
                    }
                    
                    if (profileLine?.IsValidObject != true)
                        continue;
                    
                    // The profile is rebuilt from the live symbol, so the returned section
                    // reflects the symbol's current geometry and not the serialized geometry.
                    var profile = CrossProfileFactory.CreateFamilySymbolProfile(profileLine);
                    if (profile != null)
                    {
                        profile.ProfileType = ProfileType.FamilySymbolProfile;
                        section.Profile = profile;
                        list.Add(section);
                    }
                }
                else
                {
                    list.Add(section);
                }
            }
            
            return list;                        
        }
        catch (Exception e)
        {
        }
        return new List<CrossSection>();
    }

    /// <summary>
    /// Returns the loops saved by SetData, parsed point by point. Any loop that parses to no points
    /// is removed from the result.
    /// </summary>
    public static List<List<XYZ>> GetBoundaryLoops(Element element)
    {
        try
        {
            if (element?.IsValidObject != true)
                return new List<List<XYZ>>();

            var schema = Schema.Lookup(CrossSectionsStorageGuid);
            if (schema?.IsValidObject != true)
                return new List<List<XYZ>>();
            
            var entity = element.GetEntity(schema);
            if (entity?.IsValidObject != true)
                return new List<List<XYZ>>();

            var pointsField = schema.GetField("BoundaryLoops");
            if (pointsField?.IsValidObject != true)
                return new List<List<XYZ>>();
            
            string content = entity.Get<string>(pointsField);            
            var stringLoops = JsonConvert.DeserializeObject<List<List<string>>>(content);
            // Each string is turned back into a point with the same format that SetData wrote
            // through XYZ.ToString.
            var value = stringLoops.Select(stringLoop => stringLoop.Select(global::GeometryHelpers.ToXYZ).ToList()).Where(loop => loop.Any()).ToList();
            return value;
        }
        catch (Exception e)
        {
        }
        return new List<List<XYZ>>();
    }
    
    /// <summary>
    /// Saves the given points unchanged through the external points storage. The transaction is
    /// committed even if saving throws, because the exception is caught first.
    /// </summary>
    public static void SetMatchReferenceSurfacePoints(
        Element element,
        IList<XYZ> sourcePoints)
    {        
        if (element?.IsValidObject != true)
            return;
        
        Transaction transaction = new Transaction(element.Document);
        if (!element.Document.IsModifiable)
        {
            transaction.Start("SurfacePoints");
        } 
        
        try
        {
            PublicExternalPointsStorage.SavePoints(element, sourcePoints);             
        }
        catch (Exception e)
        {
        }

        if (transaction.HasStarted())
        {
            transaction.Commit();
        }
    }
    
    /// <summary>
    /// Works like the other overload, except that the points are first computed from the
    /// alignment's reference surface.
    /// </summary>
    public static void SetMatchReferenceSurfacePoints(
        Element element,
        EnvAlignment envAlignment)
    {        
        if (element?.IsValidObject != true)
            return;
        
        Transaction transaction = new Transaction(element.Document);
        if (!element.Document.IsModifiable)
        {
            transaction.Start("SurfacePoints");
        } 
        
        try
        {
            List<XYZ> sourcePoints = CalculateReferenceSurfacePoints(envAlignment);            
            PublicExternalPointsStorage.SavePoints(element, sourcePoints);             
        }
        catch (Exception e)
        {
        }

        if (transaction.HasStarted())
        {
            transaction.Commit();
        }
    }
    
    /// <summary>
    /// Reads an IList of points in feet from a field that is addressed by a fixed string name. A
    /// missing schema, a missing entity or an exception gives an empty list.
    /// </summary>
    public static List<XYZ> GetMatchReferenceSurfacePoints(Element element)
    {        
        if (element?.IsValidObject != true)
            return new List<XYZ>();
        
        try
        {
            var schema = Schema.Lookup(MatchReferenceSurfacePointsSchemaGuid);
            if(schema?.IsValidObject != true)
                return new List<XYZ>();
            var entity = element.GetEntity(schema);
            if(entity?.IsValidObject != true)
                return new List<XYZ>();
            var points = entity.Get<IList<XYZ>>("7854B667-DA89-4B46-9E09-10D8142850C1", UnitTypeId.Feet);
            // Points at or below -double.MaxValue in X or Y are dropped. The rest are
            // deduplicated in plan using 3 digits.
            return points.Where(_ => _ is { X: > -double.MaxValue, Y: > -double.MaxValue }).DistinctXY(roundValue: 3);
        }
        catch (Exception e)
        {
        }
        return new List<XYZ>();
    }
    
    /// <summary>
    /// Collects every face vertex of the reference surface geometry and keeps the distinct ones.
    /// Exact duplicates are removed by comparing string forms, and the rest are filtered through
    /// DistinctXY with roundValue 3.
    /// </summary>
    public static List<XYZ> CalculateReferenceSurfacePoints(
        EnvAlignment envAlignment)
    {     
        ConcurrentBag<string> list = new ConcurrentBag<string>();
        int round = 4;
        double step = envAlignment.Structure.TrajectoryLength * 0.01;
        var surfacePoints = CrossSectionSolidBuilder.CollectFaceVertices(envAlignment.ReferenceSurfaceGeometry).SelectMany(face => face).ToList();
        // Vertices are added to a ConcurrentBag in parallel, so the order of the returned points
        // is not fixed and can differ between runs.
        Parallel.For(0, surfacePoints.Count, i =>
        {
            {
                var xyz = surfacePoints[i];
                list.Add(xyz.ToString());
            }
        });
        
        // A point whose X or Y is NaN, negative infinity or exactly -double.MaxValue fails the
        // greater-than test and is dropped.
        List<XYZ> points = list.ToHashSet().Select(_ => _.ToXYZ()).Where(_ => _ is { X: > -double.MaxValue, Y: > -double.MaxValue }).DistinctXY(roundValue: 3);  
        return points;
    }
    #endregion
    #region Contour
    
    /// <summary>
    /// The code picks one of two paths. If any cross section has a non-default BreakPoint profile,
    /// the solids of the reference geometry are used; otherwise the side edges are used. Each
    /// contour is then flattened to Z = 0 and passed through a Clipper union, and the largest piece
    /// is rebuilt as a closed line loop. If no polygons come out, the contours are returned as they
    /// are.
    /// </summary>
    public static IList<CurveLoop> GetReferenceSurfaceContours(Document doc, EnvAlignment envAlignment)
    {
        var contours = new List<CurveLoop>();
        double round = 0.01;

        // This is the side-edge path. Each side edge (an edge curve of the surface's border) is
        // drawn as the pieces between its tessellated points, skipping zero-length pieces.
        if (!envAlignment.CrossSections.Any(_ => _.Profile.IsDefaultProfile == false && _.Profile.ProfileType == ProfileType.BreakPoint))
        {
            var curves = new ConcurrentBag<Curve>();
            Parallel.For(0, envAlignment.SideEdges.Count, i =>
            {
                // Each side edge is tessellated, and the resulting points are joined in pairs with
                // DrawCurve.
                var surface = envAlignment.SideEdges[i].Tessellate();
                for (int j = 0; j < surface.Count - 1; j++)
                {
                    // Consecutive equal points are skipped, so no zero-length curve is attempted.
                    if (!surface[j].Equals(surface[j + 1]))
                    {
                        var curve = surface[j].DrawCurve(surface[j + 1], doc, round);
                        if (curve is { IsBound: true, Length: > 0 })
                        {
                            curves.Add(curve);
                        }
                    }
                }
            });

            // An edge shared by two neighbouring pieces appears twice and is dropped. Only curves
            // that occur once remain, and these form the border; side edges run either way, so
            // they are joined whatever their direction.
            var borderCurves = GetUniqueCurvesFast(curves.ToList());
            contours = CurveFunctions.CreateCurveLoops(borderCurves, ignoreCurveDirection: true)
                .Where(cl => cl.Any())
                .ToList();

            foreach (var contour in contours)
            {
                // Closed loops are turned to run counterclockwise about Z. The filter below then
                // keeps only loops that report counterclockwise.
                if (contour.IsOpen() == false && contour.IsCounterclockwise(XYZ.BasisZ) == false)
                {
                    contour.Flip();
                }
            }

            contours = contours.Where(_ => _ is not null)
                .Where(_ => _.IsCounterclockwise(XYZ.BasisZ))
                .ToList();

            // With no usable loop, the method returns early and the Clipper step is skipped.
            if (contours.Any() == false)
            {
                return contours;
            }
        }
        else
        {
            var solids = envAlignment.ReferenceSurfaceGeometry.OfType<Solid>().Where(_ => _ is not null).ToList();

            if (solids.Any() == true)
            {
                contours = GetContoursBySolids(solids);
            }
        }

        round = 0.01;
        var polygons = new List<CurveLoop>();

        foreach (var contour in contours)
        {
            try
            {
                // Only the start point of each curve is used, so arcs become chords between their
                // endpoints. Z values are discarded.
                var subject = new PathD(contour
                    .Select(_ => _.GetEndPoint(0))
                    .Select(_ => new PointD(_.X, _.Y)));

                PathsD solution = new PathsD();
                // The argument sets Clipper's rounding precision to 2 decimal places.
                ClipperD clipper = new ClipperD(2);

                clipper.AddSubject(subject);

                // A NonZero union of a single path resolves self-intersections and can split the
                // path into several pieces. Clipper.Area is signed, so clockwise pieces sort after
                // counterclockwise ones, and only the first piece is kept.
                bool success = clipper.Execute(ClipType.Union, FillRule.NonZero, solution);
                if (success)
                {
                    var pd = solution.Where(_ => _ is not null)
                        .OrderByDescending(_ => Clipper.Area(_))
                        .FirstOrDefault();

                    if (pd != null)
                    {
                        var points = pd.Select(_ => new XYZ(_.x, _.y, 0))
                            .DistinctByDistance(GeometrySettings.ShortCurveTolerance); 
                        List<Curve> curves = new List<Curve>();

                        for (int i = 0; i < points.Count; i++)
                        {
                            // The last point connects back to the first to close the loop. For
                            // example, with 4 points, i = 3 gives nextIndex 0.
                            var nextIndex = points.Count.Equals(i + 1)
                                ? 0
                                : i + 1;
                            curves.Add(Line.CreateBound(points[i], points[nextIndex]));
                        }
                        polygons.Add(CurveLoop.Create(curves));
                    }
                }
            }
            catch (Exception)
            {
                // If anything throws for this contour, the unprocessed contour is kept, so the
                // output still has one polygon per input contour.
                polygons.Add(contour);
            }
        }

        return polygons.Any() ? polygons : contours;
    }

    #region LinqExtensions

    /// <summary>
    /// Counts curves with a tolerance-based comparer and returns those that occur exactly once, in
    /// input order. For example, for A, B, A′ where A′ matches A within tolerance, the counts are
    /// A:2 and B:1, and the result is [B]. An empty or null input gives an empty list.
    /// </summary>
    public static List<Curve> GetUniqueCurvesFast(IList<Curve> curves, double tolerance = 1e-6)
    {
        if (curves?.Any() != true)
            return new List<Curve>();

        var curveEqualityComparer = new CurveEqualityComparer(tolerance);
        var countDict = new Dictionary<Curve, int>(curveEqualityComparer);

        // Подсчитываем количество каждой кривой
        foreach (var curve in curves)
        {            
            if(countDict.ContainsKey(curve))
                countDict[curve]++;
            else 
                countDict[curve] = 1;
        }

        // Возвращаем только те, что встречаются один раз
        var result = new List<Curve>();
        foreach (var curve in curves)
        {
            if(countDict[curve] == 1)
                result.Add(curve);
        }

        return result;
    }

    /// <summary>
    /// Takes the edge loops of every planar face from all solids, tessellates them into lines and
    /// projects them onto XY. All paths are united in one NonZero Clipper run at
    /// GeometrySettings.RoundValue precision. Every resulting path with at least 3 distinct points
    /// becomes a closed line loop, and a path that throws while being built is skipped.
    /// </summary>
    public static List<CurveLoop> GetContoursBySolids(IList<Solid> solids)
    {
        var borderCurves = solids.SelectMany(s => s.Faces.OfType<Face>())
            .Where(_ => _ is PlanarFace)
            .SelectMany(_ => _.GetEdgesAsCurveLoops())
            .Where(_ => _?.Any() == true)
            .ToList();        
        
        PathsD subject = new PathsD();

        foreach (var loop in borderCurves)
        {
            var points = loop.TessellateOnLines()
                .Select(_ => _.GetEndPoint(0))
                .Select(_ => new PointD(_.X, _.Y));
            subject.Add(new PathD(points));
        }

        PathsD solution = new PathsD();
        ClipperD clipper = new ClipperD(GeometrySettings.RoundValue);        
        // With PreserveCollinear off, Clipper drops points that lie in the middle of a straight
        // run, which keeps fewer, longer segments.
        clipper.PreserveCollinear = false;
        clipper.AddSubject(subject);
        bool success = clipper.Execute(ClipType.Union, FillRule.NonZero, solution);
        // If the union fails, the method returns no contours at all rather than the unprocessed
        // face loops.
        if (!success)
        {
            return new List<CurveLoop>();
        }

        var contours = new List<CurveLoop>();
        foreach (PathD? pd in solution)
        {
            try
            {
                var pts = pd.Select(_ => new XYZ(_.x, _.y, 0)).DistinctByDistance(GeometrySettings.ShortCurveTolerance);
                // Fewer than 3 points cannot enclose an area, so such paths are skipped.
                if (pts.Count < 3)
                {
                    continue;
                }

                var loop = new CurveLoop();
                for (int i = 0; i < pts.Count; i++)
                {
                    var nextIndex = pts.Count.Equals(i + 1)
                        ? 0
                        : i + 1;
                    loop.Append(Line.CreateBound(pts[i], pts[nextIndex]));
                }

                contours.Add(loop);
            }
            catch (Exception e)
            {
            }
        }
        
        return contours;
    }

    #endregion
    #endregion
}
