/*
 * Turns the host references chosen in the settings into placement points. A generator that matches
 * the placement method produces candidate points, and only those whose XY lies inside one of the
 * generator's region polygons are kept. Each kept point is labeled with its region's name, and
 * ApplyElevations sets its Z. CountPlacements applies the same containment filter with the dense
 * planner alone, giving a count without labels or heights. Z comes from the reference level plus
 * the offset, or from a downward ray cast onto the base DirectShape or onto placed elements whose
 * family names match the labels.
 */
using Autodesk.Revit.DB;
using DisperseElementsNew.Common;
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

internal static class PlacementGenerator
{
    /// <summary>
    /// Returns 1 when jm rejects the hosts, the planner's polygon sets or its operations, 0 when an
    /// exception is thrown, and otherwise the number of points inside some polygon; it uses
    /// ElementDispersionPlanner whatever the placement method.
    /// </summary>
    public static int CountPlacements(Document document, DisperseSettings settings)
    {
        try
        {
            var hosts = ScatterViewModel.ParseReferences(document, settings.GetFamilyNames());
            bool failed = !CollectionUtils.jm(hosts);
            if (failed)
            {
                return 1;
            }
            ElementDispersionPlanner provider = new ElementDispersionPlanner(document, hosts, settings);
            bool failed2 = provider == null || !CollectionUtils.jm(provider.polygonSets);
            if (failed2)
            {
                return 1;
            }
            var polys = provider.BuildOperations();
            bool failed3 = !CollectionUtils.jm(polys);
            if (failed3)
            {
                return 1;
            }
            List<GeneralPolygon2d> polygons = provider.polygonSets.SelectMany(m => m.GetPolygons()).ToList();
            // Containment is tested in plan, on X and Y only.
            polys = polys.Where(p => polygons.Any(g => g.Contains(new Vector2d(p.Position.X, p.Position.Y)))).ToList();
            return polys.Count;
        }
        catch (Exception)
        {
            return 0;
        }
    }
    public static List<PlacementPoint> GeneratePlacements(
      Document document,
      View3D view,
      DisperseSettings settings)
    {
        List<Reference> hosts = ScatterViewModel.ParseReferences(document, settings.GetFamilyNames());
        bool flag = !CollectionUtils.jm(hosts);
        List<PlacementPoint> result;
        if (flag)
        {
            result = new List<PlacementPoint>();
        }
        else
        {
            ScatterCommandBase generator = null;
            // Rectangular and Triangular share one generator class; any other method value leaves
            // generator null, and the result is an empty list.
            switch (settings.PlacementMethod)
            {
                case PlacementType.Rectangular:
                case PlacementType.Triangular:
                    generator = new PlacementPointGenerator(document, hosts, settings);
                    break;
                case PlacementType.Random:
                    generator = new PoissonScatterBuilder(document, hosts, settings);
                    break;
                case PlacementType.Dense:
                    generator = new ElementDispersionPlanner(document, hosts, settings);
                    break;
            }
            bool flag2 = generator == null || !CollectionUtils.jm(generator.polygonSets);
            if (flag2)
            {
                result = new List<PlacementPoint>();
            }
            else
            {
                List<PlacementPoint> list = generator.BuildOperations();
                bool flag3 = !CollectionUtils.jm(list);
                if (flag3)
                {
                    result = new List<PlacementPoint>();
                }
                else
                {
                    List<GeneralPolygon2d> polygons = generator.polygonSets.SelectMany(m => m.GetPolygons()).ToList();
                    // A point is kept only when it lies inside a polygon of at least one set; the
                    // labeling loop repeats the same test, so every kept point finds a region
                    // there.
                    list = list.Where((PlacementPoint p) => polygons.Any(g => g.Contains(new Vector2d(p.Position.X, p.Position.Y)))).ToList();
                    bool flag4 = !CollectionUtils.jm(list);
                    if (flag4)
                    {
                        result = new List<PlacementPoint>();
                    }
                    else
                    {
                        Dictionary<NamedPolygonSet, List<PlacementPoint>> dictionary = new Dictionary<NamedPolygonSet, List<PlacementPoint>>();
                        foreach (PlacementPoint item in list)
                        {
                            Vector2d vector2d = new Vector2d(item.Position.X, item.Position.Y);
                            // With overlapping sets a point takes the first matching set in
                            // polygonSets order; e.g. a point inside sets A and B, with A listed
                            // first, gets A's name.
                            NamedPolygonSet region = generator.polygonSets.FirstOrDefault((NamedPolygonSet p) => p.GetPolygons().Any(g => g.Contains(vector2d)));
                            bool flag5 = region != null;
                            if (flag5)
                            {
                                bool flag6 = !dictionary.TryGetValue(region, out var value);
                                if (flag6)
                                {
                                    value = new List<PlacementPoint>();
                                    dictionary[region] = value;
                                }
                                value.Add(item);
                            }
                        }
                        foreach (KeyValuePair<NamedPolygonSet, List<PlacementPoint>> keyValuePair in dictionary)
                        {
                            foreach (PlacementPoint current in keyValuePair.Value)
                            {
                                // The label is the set's name, which ApplyElevations later passes
                                // on as a family name.
                                current.label = keyValuePair.Key.GetName();
                            }
                        }
                        // Points are passed on in their generated order; the dictionary only
                        // serves to assign labels.
                        result = PlacementGenerator.ApplyElevations(document, list, view, settings);
                    }
                }
            }
        }

        return result;
    }
    private static List<PlacementPoint> ApplyElevations(Document document, List<PlacementPoint> list, View3D view, DisperseSettings settings)
    {
        // When host association is off and the reference level is valid, every point gets the same
        // height with no ray casting; e.g. level elevation 3 and offset 0.5 give Z 3.5.
        bool flag = !settings.GetKeepHostAssociation() && settings?.GetReferenceLevel()?.IsValidObject == true;
        List<PlacementPoint> result;
        if (flag)
        {
            double valueOrDefault = settings.GetReferenceLevel().ProjectElevation + settings.OffsetFromLevel;
            foreach (PlacementPoint item in list)
            {
                item.Position = CurveSampling.WithZ(item.Position, valueOrDefault);
            }

            result = list;
        }
        else
        {
            // The ray path needs the base element to be a DirectShape; otherwise the result is
            // empty.
            DirectShape directShape = settings.GetBaseElement() as DirectShape;
            bool flag2 = directShape != null;
            if (flag2)
            {
                List<Element> e_Lists = new List<Element>
                {
                    directShape
                };
                List<string> p_Lists = (from PlacementPoint s in list
                                        select s.label).Distinct().ToList();
                // If jm rejects the label list, the points are returned with their Z unchanged.
                bool flag3 = !CollectionUtils.jm(p_Lists);
                if (flag3)
                {
                    result = list;
                }
                else
                {
                    // Elements found by the labels replace the DirectShape as ray targets; when
                    // none are found, the DirectShape alone is used.
                    List<Element> placedElements = PlacementTools.CollectElementsByFamilyNames(document, p_Lists);
                    bool flag6 = CollectionUtils.jm(placedElements);
                    if (flag6)
                    {
                        e_Lists = placedElements.ToList();
                    }
                    // Every point is lifted to the highest bounding-box top among the targets plus
                    // UnitConstants.FeetPerMillimeter, so each downward ray starts above all of
                    // them; e.g. tops at 10 and 12 put every point at 12 plus that margin.
                    // Elements without a bounding box are ignored, and if none has one, Max throws
                    // on the empty sequence.
                    double num = (from v in (from element in e_Lists
                                             select element.get_BoundingBox(null)).Where(v => v != null)
                                  select v).Max(b => b.Max.Z) + UnitConstants.FeetPerMillimeter;
                    foreach (PlacementPoint point in list)
                    {
                        point.Position = CurveSampling.WithZ(point.Position, num);
                    }

                    // The intersector reports hits only on the target ids, of any reference kind,
                    // in the given 3D view, and it also looks into linked models.
                    ReferenceIntersector referenceIntersector = new ReferenceIntersector((from element in e_Lists
                                                                                          select element.Id).ToList(), FindReferenceTarget.All, view)
                    {
                        FindReferencesInRevitLinks = true
                    };
                    List<PlacementPoint> list2 = new List<PlacementPoint>();
                    foreach (PlacementPoint item3 in list)
                    {
                        // The ray goes straight down from the lifted point, and FindNearest takes
                        // the closest hit.
                        ReferenceWithContext referenceWithContext = referenceIntersector?.FindNearest(item3.Position, -XYZ.BasisZ);
                        bool? flag4 = referenceWithContext?.IsValidObject;
                        bool valueOrDefault2 = flag4.GetValueOrDefault();
                        if (valueOrDefault2)
                        {
                            XYZ globalPoint = referenceWithContext?.GetReference()?.GlobalPoint;
                            bool flag5 = globalPoint != null;
                            if (flag5)
                            {
                                // Host association on: Z = hit Z + offset − level elevation, a
                                // value relative to the level; e.g. hit 10, offset 0.5, level 3
                                // gives 7.5. Otherwise Z = level elevation + offset. Both read the
                                // reference level; without a valid level, Z = hit Z + offset.
                                var referenceLevel = settings.GetReferenceLevel();
                                bool hasLevel = referenceLevel != null && referenceLevel.IsValidObject;
                                double valueOrDefault3 = !hasLevel ? (globalPoint.Z + settings.OffsetFromLevel) : (!settings.GetKeepHostAssociation()) ? (referenceLevel.ProjectElevation + settings.OffsetFromLevel) : (globalPoint.Z + settings.OffsetFromLevel - referenceLevel.ProjectElevation);
                                item3.Position = CurveSampling.WithZ(item3.Position, valueOrDefault3);
                            }
                        }

                        // A point with no hit is still kept, at the lifted height rather than on a
                        // surface.
                        list2.Add(item3);
                    }

                    result = list2;
                }
            }
            else
            {
                result = new List<PlacementPoint>();
            }
        }

        return result;
    }
}
