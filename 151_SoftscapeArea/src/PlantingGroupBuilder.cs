/*
 * Turns stored boundary descriptors into planting settings and loop trees, and turns them back
 * again; it also creates, re-sketches and shapes the floors or toposolids that carry them.
 * Descriptors become EnvPlantingSettings, and point trees become LoopNode trees. Those trees are
 * searched, flattened and paired with nearby elements, and outer loops are merged through Clipper
 * offsets. Settings and geometry are serialized as JSON onto the host element.
 * GetHostReferenceCurve records a sketch-line midpoint, and GetTransformFromCurve later turns that
 * point's displacement into a translation. Many steps swallow exceptions and return null, false or
 * their input instead of throwing.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Clipper2Lib;
using JoinType = Clipper2Lib.JoinType; // the host's JoinType (wall joins) has the same name
using ShapeByTopography;
using PlantingAreaSchedule.PublicClasses;
using SoftscapeArea.Entities.Groups;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities; // 106's planting families and groups
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;
using PlacingMethod = DisperseElementsNew.Common.PlacingMethod;
using Document = Autodesk.Revit.DB.Document;

/// <summary>
/// All members are static and the class keeps no fields, so each call works only on the document
/// and the arguments passed in.
/// </summary>
internal static class PlantingGroupBuilder
{
    //Convert stored boundary data to planting settings
    internal static EnvPlantingSettings BuildPlantingGroup(Document doc, BoundaryDescriptor group)
    {
        // The descriptor's GuidValue, Name, GridSize and CreateTypeSchedule are assigned directly,
        // and the constructor's second argument is passed as null.
        var pData = new EnvPlantingGroup(doc, null)
        {
            GuidValue = group.GuidValue,
            Name = group.Name,
            GridSize = group.GridSize,
            CreateTypeSchedule = group.CreateTypeSchedule
        }; 

        HostObjAttributes hostFloor;
        EnvGroupFloor floorRepresentation = null;
        try
        {
            // FloorId holds a unique id string, which GetElement resolves. A missing element, one
            // that is not a HostObjAttributes, or any exception here leaves FloorRepresentation
            // null.
            hostFloor = doc.GetElement(group.FloorId) as HostObjAttributes;
            if (hostFloor != null)
            {
                // Unlike BuildPlantingGroupFromInput, this path also records the floor type's
                // built-in category.
                floorRepresentation = new EnvGroupFloor
                {
                    Id = hostFloor.Id,
                    Name = hostFloor.Name,
                    BuiltInCategoryName = hostFloor.Category.BuiltInCategory
                };
            }
        }
        catch { }

        pData.FloorRepresentation = floorRepresentation;

        // Convert AlignWith
        pData.AlignWithOption = new DisplayItem<GroupNameLogicType>
        {
            RealName = group.AlignWith,
            DisplayName = group.AlignWith.ToString()
        };

        // Convert PlacingMethod
        pData.PlacingMethod = new DisplayItem<PlacingMethod>
        {
            RealName = group.PlacingMethod,
            DisplayName = group.PlacingMethod.ToString()
        };

        // Convert Types
        var typesList = new List<EnvTypeRatio>();
        // Each stored type is looked up by TypeId. Entries whose element is gone, is not a
        // FamilySymbol, or throws are dropped silently, so the result can hold fewer types than
        // the descriptor.
        foreach (var typeData in group.Types)
        {
            try
            {
                var symbol = doc.GetElement(typeData.TypeId) as FamilySymbol;
                if (symbol != null)
                {
                    // RatioPercent is stored as a fraction and is scaled back to a percentage,
                    // e.g. 0.25 becomes 25; SaveBoundaryData divides by 100 for the reverse trip.
                    // NoOverlap is carried into Spacing.
                    var type = new EnvTypeRatio(pData, doc)
                    {
                        Type = new EnvPlantingFamilySymbol(symbol),
                        EditablePercent = typeData.RatioPercent * 100d,
                        Spacing = typeData.NoOverlap
                    };
                    typesList.Add(type);
                }
            }
            catch { }
            
        }

        pData.Types = new ObservableCollection<EnvTypeRatio>(typesList);

        // Initialize runs only after Types, the floor and both option properties are set. It
        // receives a planting family symbol built from the group name.
        pData.Initialize(new EnvPlantingFamilySymbol(pData.Name));

        // The stored boundary style and gap go into the settings here, which
        // BuildPlantingGroupFromInput does not do.
        return new EnvPlantingSettings(pData, group.BoundaryStyle, group.BoundaryGap);
    }

    /// <summary>
    /// Builds settings from a GroupDefinition the same way BuildPlantingGroup reads a
    /// BoundaryDescriptor. The differences are that the floor representation gets no built-in
    /// category and that EnvPlantingSettings is built without a boundary style or gap.
    /// </summary>
    internal static EnvPlantingSettings BuildPlantingGroupFromInput(Document doc, GroupDefinition group)
    {
        var pData = new EnvPlantingGroup(doc, null)
        {
            GuidValue = group.GuidValue,
            Name = group.Name,
            GridSize = group.GridSize,
            CreateTypeSchedule = group.CreateTypeSchedule
        };

        HostObjAttributes hostFloor;
        EnvGroupFloor floorRepresentation = null;
        try
        {
            hostFloor = doc.GetElement(group.FloorId) as HostObjAttributes;
            if (hostFloor != null)
            {
                floorRepresentation = new EnvGroupFloor
                {
                    Id = hostFloor.Id,
                    Name = hostFloor.Name
                };
            }
        }
        catch { }

        pData.FloorRepresentation = floorRepresentation;

        // Convert AlignWith
        pData.AlignWithOption = new DisplayItem<GroupNameLogicType>
        {
            RealName = group.AlignWith,
            DisplayName = group.AlignWith.ToString()
        };

        // Convert PlacingMethod
        pData.PlacingMethod = new DisplayItem<PlacingMethod>
        {
            RealName = group.PlacingMethod,
            DisplayName = group.PlacingMethod.ToString()
        };

        // Convert Types
        var typesList = new List<EnvTypeRatio>();
        // Same rule as the stored path: type ids that do not resolve to a FamilySymbol, or that
        // throw, are skipped without notice.
        foreach (var typeData in group.Types)
        {
            try
            {
                var symbol = doc.GetElement(typeData.TypeId) as FamilySymbol;
                if (symbol != null)
                {
                    // RatioPercent is again treated as a fraction and multiplied by 100 to fill
                    // EditablePercent.
                    var type = new EnvTypeRatio(pData, doc)
                    {
                        Type = new EnvPlantingFamilySymbol(symbol),
                        EditablePercent = typeData.RatioPercent * 100d,
                        Spacing = typeData.NoOverlap
                    };
                    typesList.Add(type);
                }
            }
            catch { }

        }

        pData.Types = new ObservableCollection<EnvTypeRatio>(typesList);

        pData.Initialize(new EnvPlantingFamilySymbol(pData.Name));

        return new EnvPlantingSettings(pData);
    }

    //Apply stored boundary style and gap to the settings
    internal static EnvPlantingSettings ApplyBoundarySettings(EnvPlantingSettings envData, BoundaryDescriptor jsonData)
    {
        // Delegates entirely to WithBoundary with the descriptor's BoundaryStyle and BoundaryGap;
        // a null jsonData throws before that call.
        return envData.WithBoundary(jsonData.BoundaryStyle, jsonData.BoundaryGap);
    }

    //Convert a point tree to a boundary loop
    internal static LoopNode BuildBoundaryLoop(PointNode p, EnvPlantingSettings group, string boundaryGuid, Transform tf, int gridSize, bool isHoley)
    {    
        // Fewer than three points cannot enclose an area, so the node and its whole subtree are
        // dropped by returning null. A null Points list is treated the same way.
        if (p.Points == null || p.Points.Count < 3)
            return null;

        // Transform points and create CurveLoop
        var points = p.Points.Select(point => tf.OfPoint(new XYZ(point.X, point.Y, point.Z))).ToList();
        // Points are moved by tf before the loop is built. If BuildLoopFromPoints returns null,
        // the node is dropped as well.
        CurveLoop outerCurve = CurveLoopGeometry.BuildLoopFromPoints(points, 0d);
        if (outerCurve == null)
            return null;

        // Every node of one tree receives the same token parsed from boundaryGuid, so a token
        // search on that tree stops at its root. boundaryGuid must parse as a Guid or Guid.Parse
        // throws. Each node gets its own call to group.Clone2() and the given grid size.
        var boundary = new LoopNode(
            outerCurve,
            group.Clone2(),
            Guid.Parse(boundaryGuid),
            false,
            null,
            null,
            null,
            gridSize);

        // Nodes built as holes are flagged as clip, and their plane gets the Opening boundary
        // style. Roots built with isHoley false keep the defaults.
        if(isHoley)
        {
            boundary.SetIsClip(true);
            boundary.GetPlane().SetBoundaryStyle(BoundaryStyleType.Opening);
        }
            

        // Process holes recursively
        if (p.Children != null)
        {
            // Children are always built with isHoley true, so every descendant, including holes
            // inside holes, becomes a clip opening. Children that come back null are not added,
            // and the rest are appended in p.Children order.
            foreach (var child in p.Children)
            {
                var hole = BuildBoundaryLoop(child, group, boundaryGuid, tf, gridSize, true);
                if (hole != null)
                {
                    if (isHoley)
                    {
                        boundary.SetIsClip(true);
                        boundary.GetPlane().SetBoundaryStyle(BoundaryStyleType.Opening);
                    }
                        
                    boundary.GetChildren().Add(hole);
                }
            }
        }
        
        return boundary;
    }

    //Convert a list of point trees to boundary loops
    internal static List<LoopNode> BuildBoundaryLoops(List<PointNode> list, EnvPlantingSettings group, Transform transform, int gridSize)
    {
        // Each top-level tree gets a fresh Guid, so separate trees have different tokens while the
        // nodes inside one tree share a token. A null from BuildBoundaryLoop is added as-is, so
        // the result keeps one entry per input and may contain nulls.
        var result = new List<LoopNode>();
        foreach(var item in list)
        {
            result.Add(BuildBoundaryLoop(item, group, System.Guid.NewGuid().ToString(), transform, gridSize, false));
        }
        return result;
    }

    //Union a list of outer curveloops
    internal static List<CurveLoop> Union(List<CurveLoop> newOuterCurveLoops)
    {
        // Null or empty input yields a new empty list. A single loop comes back as the same list
        // instance, without tessellation or offsetting.
        if (newOuterCurveLoops == null || !newOuterCurveLoops.Any())
            return new List<CurveLoop>();
        // If only one loop, no need to union
        if (newOuterCurveLoops.Count == 1)
            return newOuterCurveLoops;

        // Precision removes near-duplicate tessellation points and tiny result loops. Scale turns
        // model coordinates into Clipper integer units, so five decimal places survive.
        // gapTolerance is the offset distance in model units.
        const double Precision = 0.000001;
        const double Scale = 1e5;
        double gapTolerance = 0.002;

        // Union outer curve loops
        try
        {
            var clipper = new Paths64();

            // Convert CurveLoops to Clipper paths
            foreach (var loop in newOuterCurveLoops)
            {
                // Each curve is tessellated, points closer than Precision are removed, and X and Y
                // are scaled into Point64, e.g. X = 1.234567 becomes about 123457. Z is discarded,
                // so loops are merged by their plan projection.
                var points = RevitGeometryExtensions.RemoveClosePoints(loop.SelectMany(c => c.Tessellate()), Precision)
                    .Select(pt => new Point64(pt.X * Scale, pt.Y * Scale)).ToList();

                // Paths with fewer than three points are left out. If none remain, the input list
                // is returned untouched.
                if (points.Count >= 3)
                    clipper.Add(new Path64(points));
            }

            if (!clipper.Any())
                return newOuterCurveLoops;

            // Perform union
            var offset = new ClipperOffset(2, 0, false, false);
            // Every path grows outward by gapTolerance × Scale = 200 units (0.002 model units),
            // and the offset merges the overlapping results into shared outlines; that merge
            // performs the union. Miter joins with limit 2 keep corners square instead of rounding
            // them.
            offset.AddPaths(clipper, JoinType.Miter, EndType.Polygon);
            offset.MiterLimit = 2.000000;
            var unionResult = offset.Execute(gapTolerance * Scale);

            // Convert union result back to CurveLoops
            var resultLoops = new List<CurveLoop>();
            // A second offset shrinks the merged outlines by the same 200 units, which restores
            // the outer edges but keeps the fill across small gaps. Example: two squares 0.003
            // apart each grow by 0.002 and overlap by 0.001. They merge, and after shrinking they
            // stay one loop bridged across the former gap.
            var _clipper = new ClipperOffset(2, 0, false, false);
            _clipper.AddPaths(unionResult, JoinType.Miter, EndType.Polygon);
            _clipper.MiterLimit = 2.000000;
            var shrunkPaths = _clipper.Execute(-gapTolerance * Scale);

            // SimplifyPaths with epsilon 2 removes vertices lying within 2 units (0.00002 model
            // units) of a straight run, before the points are scaled back.
            foreach (var path in Clipper.SimplifyPaths(shrunkPaths, 2, false))
            {
                var points = new List<XYZ>();
                foreach (var pt in path)
                {
                    // 0.00001 is the inverse of Scale. Every result point gets Z = 0, whatever the
                    // elevation of the input loops.
                    points.Add(new XYZ(pt.X * 0.00001, pt.Y * 0.00001, 0));
                }
                var loop = CurveLoopGeometry.BuildLoopFromPoints(points, 0d);
                // Loops that fail to build, are empty, or whose area is not above Precision are
                // dropped, so the result can be shorter than the input or empty.
                if (loop != null && loop.Any() && CurveLoopGeometry.GetLoopArea(loop) > Precision)
                    resultLoops.Add(loop);
            }

            // Replace original outer curve loops with union result
            return resultLoops;
        }
        catch (Exception)
        {
            // Any exception during conversion or offsetting falls back to the unmerged input
            // loops.
            return newOuterCurveLoops;
        }
    }

    internal static void UpdatePlantingParameters(Document doc, HostObject floor, double spacing, EnvPlantingGroup nGroup)
    {
        // The spacing argument is written as the floor's planting-area parameter and also serves
        // as the multiplier for every type count.
        PlantingFamilyManager.Main.SoftscapeParametersBL.SetPlantingAreaParameterValue(doc, floor.Id, spacing);

        var nTotalCount = new List<int>();
        if(nGroup?.Types != null)
        {
            // Only types with EditablePercent above 0.000001 are counted, and each gets
            // round(spacing × Density × RatioPercent / 100). Example: spacing 50, Density 0.4 and
            // RatioPercent 25 give 5. Math.Round rounds halves to even, so 2.5 becomes 2. Without
            // a group or types, the list stays empty and is still written.
            nTotalCount = nGroup.Types.Where(type => type.EditablePercent > 0.000001)
            .Select(type => (int)Math.Round(spacing * type.Density * (type.RatioPercent / 100)))
            .ToList();
        }
        
        // The same count list is passed to all three remaining parameter setters, in this order.
        PlantingFamilyManager.Main.SoftscapeParametersBL.SetTotalPlantCountParameterValue(doc, floor.Id, nTotalCount);

        PlantingFamilyManager.Main.SoftscapeParametersBL.SetPlantCountParameterValue(doc, floor.Id, nTotalCount);

        PlantingFamilyManager.Main.SoftscapeParametersBL.SetDynamicPlantValues(doc, floor.Id, nTotalCount);
    }


    /// <summary>
    /// Checks each root's token, then searches that root's subtree depth-first, and returns the
    /// first match. FindBoundaryInTree also tests the root, so the result matches
    /// FindBoundaryInList.
    /// </summary>
    internal static LoopNode FindBoundaryByGuid(List<LoopNode> list, Guid id)
    {
        foreach (var item in list)
        {
            if (item.GetToken() == id)
                return item;
            var result = FindBoundaryInTree(item, id);
            if (result != null)
                return result;
        }
        return null;
    }

    /// <summary>
    /// Pre-order search over each tree in list order. A tree built by BuildBoundaryLoop shares one
    /// token, so a match in it returns its root.
    /// </summary>
    internal static LoopNode FindBoundaryInList(List<LoopNode> list, Guid id)
    {
        foreach (var item in list)
        {
            var result = FindBoundaryInTree(item, id);
            if (result != null)
                return result;
        }
        return null;
    }

    /// <summary>
    /// A parent is tested before its children, and the children in list order, so the first
    /// pre-order match wins; null comes back when the token is absent.
    /// </summary>
    internal static LoopNode FindBoundaryInTree(LoopNode boundary, Guid id)
    {
        if (boundary.GetToken() == id)
            return boundary;

        foreach (var item in boundary.GetChildren())
        {
            var result = FindBoundaryInTree(item, id);
            if (result != null)
                return result;
        }
        return null;
    }

    /// <summary>
    /// Pre-order flattening of every node, clip or not, with each parent ahead of its descendants.
    /// Example: root A with holes B and C, where B holds D, gives A, B, D, C. Null input returns an
    /// empty list.
    /// </summary>
    internal static List<LoopNode> FlattenBoundaries(IEnumerable<LoopNode> list)
    {
        var result = new List<LoopNode>();
        if(list == null)
            return result;

        foreach(var item in list)
        {
            result.Add(item);
            if (item.GetChildren() != null && item.GetChildren().Any())
            {
                result.AddRange(FlattenBoundaries(item.GetChildren()));
            }
        }
        return result;
    }

    /// <summary>
    /// Collects non-clip nodes in pre-order and skips each clip node together with its whole
    /// subtree. It also changes the nodes passed in: after a visible node's children are flattened,
    /// its child list is rebuilt without its clip children.
    /// </summary>
    internal static List<LoopNode> FlattenVisibleBoundaries(IEnumerable<LoopNode> list)
    {
        var result = new List<LoopNode>();

        if (list == null)
            return result;

        var referenceList = list.ToList();
        foreach (var item in referenceList)
        {
            if (!item.IsClip())
            {
                result.Add(item);
                if (item.GetChildren() != null && item.GetChildren().Any())
                {
                    var concatList = FlattenVisibleBoundaries(item.GetChildren());
                    result.AddRange(concatList);
                    // The child list is cleared and refilled with only the non-clip children, in
                    // their original order.
                    var children = item.GetChildren().Where(p => !p.IsClip()).ToList();
                    item.GetChildren().Clear();
                    item.GetChildren().AddRange(children);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Pairs boundaries with element ids they reference through a greedy global nearest match. Each
    /// round scans every unmatched boundary against its unused ids and records the single closest
    /// pair, so each boundary gets at most one id.
    /// </summary>
    internal static Dictionary<LoopNode, ElementId> AssignNearestElementIds(Document doc, List<LoopNode> boundaries)
    {
        var result = new Dictionary<LoopNode, ElementId>();
        var boundaryIds = new HashSet<ElementId>();

        // Gather all boundary ElementIds
        foreach (var boundary in boundaries)
        {
            if (boundary.GetElements() != null)
            {
                foreach (var id in boundary.GetElements())
                {
                    // InvalidElementId entries are ignored. If no valid id remains, an empty map
                    // is returned.
                    if (id != ElementId.InvalidElementId)
                        boundaryIds.Add(id);
                }
            }
        }

        if (!boundaryIds.Any())
            return result;

        // Get locations for all boundary elements and their boundaries
        var elementLocations = new Dictionary<ElementId, XYZ>();
        foreach (var id in boundaryIds)
        {
            // Elements whose center cannot be found, like boundaries without a tessellated center,
            // never take part in matching.
            var location = CurveLoopGeometry.GetElementCenter(doc, id);
            if (location != null)
                elementLocations[id] = location;
        }

        var boundaryLocations = new Dictionary<LoopNode, XYZ>();
        foreach (var boundary in boundaries)
        {
            var location = CurveLoopGeometry.GetTessellatedCenter(boundary);
            if (location != null)
                boundaryLocations[boundary] = location;
        }

        var usedElementIds = new HashSet<ElementId>();

        // Keep finding the best match until no more matches can be made
        while (true)
        {
            // Example: boundary A lists e1 and e2, boundary B lists e1, with distances A–e1 = 1,
            // A–e2 = 5 and B–e1 = 2. The first round picks A–e1. The next finds A already matched
            // and B's only id used, so the loop ends with B unassigned.
            LoopNode bestMatchBoundary = null;
            ElementId bestMatchElementId = ElementId.InvalidElementId;
            double minDistance = double.MaxValue;

            // Find the closest pair among all possible combinations
            foreach (var boundary in boundaries)
            {
                if (result.ContainsKey(boundary) || !boundaryLocations.ContainsKey(boundary) || boundary.GetElements() == null)
                    continue;

                foreach (var elementId in boundary.GetElements().Where(id => boundaryIds.Contains(id) && !usedElementIds.Contains(id)))
                {
                    if (!elementLocations.ContainsKey(elementId))
                        continue;

                    var distance = boundaryLocations[boundary].DistanceTo(elementLocations[elementId]);
                    // Strict less-than keeps the first pair met on a tie, in boundary order and
                    // then element order.
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        bestMatchBoundary = boundary;
                        bestMatchElementId = elementId;
                    }
                }
            }

            // If no more matches can be made, break
            if (bestMatchBoundary == null)
                break;

            // Record the match and mark the element as used
            result[bestMatchBoundary] = bestMatchElementId;
            // Used elements are skipped on later passes, so each element is assigned to at most
            // one boundary.
            usedElementIds.Add(bestMatchElementId);
        }

        return result;
    }

    /// <summary>
    /// Replaces the floor's sketch profile with the given loops, inside a SketchEditScope with a
    /// nested transaction. The existing profile curves are first cut to a short piece at their
    /// start and then all deleted, and each curve of each loop is added as a model curve. Returns
    /// false when no sketch depends on the floor or when anything throws.
    /// </summary>
    internal static bool ReshapeHostSketch(Document doc, HostObject floor, List<CurveLoop> curves)
    {
        try
        {
            // The first dependent Sketch is taken as the profile; FirstOrDefault yields null when
            // the floor has none.
            var profileId = floor.GetDependentElements(new ElementClassFilter(typeof(Sketch))).FirstOrDefault();
            if (profileId == null)
                return false;

            using var scope = new SketchEditScope(doc, "Edit Sketch Profile");
            // The transaction runs inside the started scope and is committed before the scope is.
            scope.Start(profileId);
            using var trans = new Transaction(doc, "Update Curve Start Point");
            trans.Start();

            var sketch = doc.GetElement(profileId) as Sketch;

            // Collect current curve IDs
            var curveIds = new List<ElementId>();
            // Only curves with a Reference contribute ids. The ids are gathered before any edit,
            // so the later deletion covers only the original curves.
            foreach (CurveArray curveArray in sketch.Profile)
            {
                foreach (Curve curve in curveArray)
                {
                    if (curve.Reference != null)
                    {
                        curveIds.Add(curve.Reference.ElementId);
                    }
                }
            }

            foreach (var curveId in curveIds)
            {
                var curveElement = doc.GetElement(curveId) as ModelCurve;
                if (curveElement != null)
                {
                    try
                    {
                        var curve = curveElement.GeometryCurve;
                        Curve newCurve = null;
                        var Urvet = 0.0328;
                        // A line is replaced by the segment of length Urvet that runs from its
                        // start along its direction.
                        if (curve is Line line)
                        {
                            var start = line.GetEndPoint(0);
                            var dir = (line.GetEndPoint(1) - start).Normalize();
                            newCurve = Line.CreateBound(start, start + dir * Urvet);
                        }
                        else if (curve is Arc arc)
                        {
                            // Urvet divided by the arc length gives a normalized parameter; an arc
                            // of length 2 gives 0.0164. The new arc passes through the points at
                            // 0, half that value and that value, so it keeps the original start
                            // and bend.
                            var len = Urvet / arc.Length;
                            var start = arc.Evaluate(0, true);       // Fixed start point
                            var mid = arc.Evaluate(len / 2, true);   // Calculate short midpoint
                            var end = arc.Evaluate(len, true);       // Calculate short endpoint
                            newCurve = Arc.Create(start, end, mid);      // Maintain original start point
                        }

                        // Other curve types, and curves whose rewrite throws, stay as they were
                        // until the deletion.
                        if (newCurve != null)
                        {
                            curveElement.GeometryCurve = newCurve;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }


            // Delete all original curves
            if (curveIds.Any())
                doc.Delete(curveIds);

            // New curves are created after the deletion and in loop order, on the sketch's own
            // plane, so the input curves have to lie in that plane.
            foreach (var loop in curves)
            {
                foreach (var curve in loop)
                {
                    doc.Create.NewModelCurve(curve, sketch.SketchPlane);
                }
            }

            trans.Commit();
            // The scope is committed with a WarningSuppressor as its failures preprocessor.
            scope.Commit(new WarningSuppressor());
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Creates a Floor or a Toposolid from the loops on the given level, depending on the element
    /// type held in the group's FloorRepresentation. Returns null for empty curves, a missing
    /// representation, a type of neither kind, or a failed Floor.Create. An exception from
    /// Toposolid.Create propagates to the caller.
    /// </summary>
    internal static HostObject CreateHostObject(Document doc, Level level, List<CurveLoop> curves, EnvPlantingSettings group, double floorOffset)
    {
        // Early return if no curves provided
        if (curves == null || !curves.Any())
            return null;
        HostObject result = null;
        var floorType = group.GetPlantingGroup().FloorRepresentation?.Id;
        if (floorType == null)
            return null;
        var baseType = doc.GetElement(floorType) as HostObjAttributes;
        try
        {
            if (baseType is FloorType floor)
            {
                // Each branch opens and commits its own transaction, so the call has to happen
                // while no other transaction is open on doc.
                using var trans = new Transaction(doc);
                trans.Start("Create Floor ");
                try
                {
                    result = Autodesk.Revit.DB.Floor.Create(doc, curves, floor.Id, level.Id);
                }
                catch
                {
                    return null;
                }
                trans.Commit();
            }
            else if (baseType is ToposolidType toposolid)
            {
                using var trans = new Transaction(doc);
                trans.Start("Create Floor ");
                result = Toposolid.Create(doc, curves, toposolid.Id, level.Id);
                trans.Commit();
            }
        }
        catch (Exception ex)
        {
            throw ex;
        }

        return result;
    }

    /// <summary>
    /// Builds a BoundaryDescriptor from the settings, both loop trees, the host's reference unique
    /// ids and optional switch data. It serializes the descriptor as indented JSON onto the host,
    /// then makes sure the host's sketch carries a storage entity. Any exception is swallowed, so a
    /// failed save reports nothing.
    /// </summary>
    internal static void SaveBoundaryData((HostObject, List<string>) shapeHost, EnvPlantingSettings group, List<LoopNode> originalCurves, List<LoopNode> boundaryList, (string switchId, XYZ switchPoint) switchInfo)
    {
        EnvPlantingGroup plantingData;
        try
        {
            plantingData = group.GetPlantingGroup();

            // originalCurves go to SourceGeometryRoots and boundaryList to GeometryRoots;
            // IsSameData later compares both without regard to order.
            var sourceRoots = GeometryTreeConverter.ToTreeNodes(originalCurves);
            var geometryRoots = GeometryTreeConverter.ToTreeNodes(boundaryList);
            var switchPoint = GeometryTreeConverter.ToPointData(switchInfo.switchPoint);

            // FloorId is saved as the floor type's UniqueId, which BuildPlantingGroup resolves
            // with GetElement. Ratios go back to fractions, so 25 percent is stored as 0.25. A
            // null DisplayableTypes stores an empty list.
            var tempData = new BoundaryDescriptor
            {
                GuidValue = plantingData.GuidValue,
                Name = plantingData.Name,
                GridSize = plantingData.GridSize,
                FloorId = plantingData.FloorRepresentation == null ? null : shapeHost.Item1.Document.GetElement(plantingData.FloorRepresentation.Id)?.UniqueId,
                AlignWith = plantingData.AlignWithOption.RealName,
                PlacingMethod = plantingData.PlacingMethod.RealName,
                CreateTypeSchedule = plantingData.CreateTypeSchedule,
                BoundaryGap = group.GetBoundaryGap(),
                BoundaryStyle = group.GetBoundaryStyle(),
                Types = plantingData.DisplayableTypes?.Select(type => new GroupTypeEntry
                {
                    TypeId = type.Type.Id,
                    RatioPercent = type.EditablePercent / 100,
                    PlantCount = type.RatioAmount,
                    NoOverlap = type.Spacing
                })?.ToList() ?? new List<GroupTypeEntry>(),
                SourceGeometryRoots = sourceRoots,
                GeometryRoots = geometryRoots,
                ReferencesUniqueIds = shapeHost.Item2
            };

            // Handle optional switch data
            if (!string.IsNullOrEmpty(switchInfo.switchId))
            {
                // Switch id and point are set only when an id is present; otherwise both fields
                // keep their default values.
                tempData.ForTransformCurveId = switchInfo.switchId;
                tempData.ForTransformPoint = switchPoint;
            }

            // Serialize and store data
            var serializedData = Newtonsoft.Json.JsonConvert.SerializeObject(tempData, Newtonsoft.Json.Formatting.Indented);
            // The JSON text is stored on the host element itself, under a key taken from
            // ResourceStrings.
            SchemaStorage.WriteValue(shapeHost.Item1, ResourceStrings.Get(-1037883985), serializedData);

            // Ensure the host's sketch carries a storage entity
            Element transformReference = null;
            // Floors and toposolids expose their sketch through SketchId. For any other host,
            // transformReference stays null when it is passed on.
            if (shapeHost.Item1 is Floor floor)
                transformReference = floor.Document.GetElement(floor.SketchId);
            else if (shapeHost.Item1 is Toposolid toposolid)
                transformReference = toposolid.Document.GetElement(toposolid.SketchId);

            SchemaStorage.EnsureEntity(transformReference);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Unlike FlattenVisibleBoundaries, this leaves the tree unchanged and still descends into clip
    /// nodes: clip nodes are left out, but their non-clip descendants are kept, in pre-order.
    /// BuildBoundaryLoop marks every descendant as clip, so only the roots of its trees come back.
    /// </summary>
    internal static List<LoopNode> FlattenBoundaryList(List<LoopNode> list)
    {
        var result = new List<LoopNode>();

        if (list == null)
            return result;

        foreach (var item in list)
        {
            if(!item.IsClip())
                result.Add(item);
            if (item.GetChildren() != null && item.GetChildren().Any())
            {
                result.AddRange(FlattenBoundaryList(item.GetChildren()));
            }
        }
        return result;
    }

    /// <summary>
    /// Finds elements of the listed categories that are visible in the active graphical view and
    /// intersect the host in plan. It excludes the host itself and any Floor or Toposolid that
    /// passes the SchemaStorage filter.
    /// </summary>
    internal static List<Element> GetHostOverlappingElements(Document doc, HostObject hostObject)
    {
        // Get all potential boundary hosts
        var allFloors = new ElementMulticlassFilter(new List<Type> { typeof(Floor), typeof(Toposolid) });

        var results = new List<BuiltInCategory>(4)
        {
            BuiltInCategory.OST_Floors,
            BuiltInCategory.OST_Ceilings,
            BuiltInCategory.OST_Roofs,
            BuiltInCategory.OST_Topography,
        };

        results.Add(BuiltInCategory.OST_Hardscape);

        // The extra category, given only by its numeric value, is added only when the
        // application's version number is above 2025.
        if (int.Parse(doc.Application.VersionNumber) > 2025)
        {
            var roval = (BuiltInCategory)(-2001122);
            results.Add(roval);
        }


        var conditionalFilter = SchemaStorage.CreateFilter();

        // Combine with AND logic using LogicalAndFilter
        var combinedFilter = new LogicalAndFilter(allFloors, conditionalFilter);

        // Floors and toposolids are narrowed to those that also pass SchemaStorage.CreateFilter,
        // and their ids are removed from the candidates below.
        var toposolids = new FilteredElementCollector(doc)
        .WherePasses(combinedFilter)
        .ToElementIds();

        // Find intersecting boundary hosts
        var hostDefiner = new FindMyHostDefinerPublic();
        // Visibility comes from the active graphical view, while the plan intersection below uses
        // doc.ActiveView.
        var visibleHosts = hostDefiner.GetVisibleReferences(doc, new UIDocument(doc).ActiveGraphicalView.Id, results);

        var check = visibleHosts.Where(p => p.ElementId != hostObject.Id && !toposolids.Contains(p.ElementId)).ToList();

        var referencedHosts = hostDefiner.GetReferencesIntersectingInPlan(doc, doc.ActiveView.Id, new List<Autodesk.Revit.DB.Reference>() { new Autodesk.Revit.DB.Reference(hostObject) }, check);

        var hosts = referencedHosts.Select(p => doc.GetElement(p)).ToList();
        return hosts;
    }

    /// <summary>
    /// Shapes the given host floors to meshes taken from elements, through ShapeFloor with the
    /// active graphical view; elements without a mesh are skipped. Nothing happens on empty inputs
    /// or when no mesh is found, and exceptions from shaping are swallowed.
    /// </summary>
    internal static void ReshapeFloorsFromMeshes(Document doc, List<ElementId> hostIds, List<Element> elements)
    {
        if (hostIds == null || !hostIds.Any())
            return;
        if (elements == null || !elements.Any())
            return;
        var referenceArray = elements.Select(p => CurveLoopGeometry.GetMeshFromElement(p)).Where(p => p != null).ToList();
        if (!referenceArray.Any())
            return;

        try
        {
            var uiDocument = new UIDocument(doc);
            new clShapeByTopography().ShapeFloor(new UIApplication(doc.Application), true, hostIds, referenceArray, 0, uiDocument.ActiveGraphicalView.Id, true, true, false, true, null, null, 0, 0, null, null, null, true);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Shapes the host against the meshes of every overlapping element, aligned by the group's
    /// AlignWith option, and returns the UniqueIds of those elements. The ids come back even when
    /// shaping throws. An empty list comes back when nothing overlaps.
    /// </summary>
    internal static List<string> GetPlantingMeshTexts(Document doc, HostObject hostObject, EnvPlantingGroup nGroup)
    {
        var hostDataArray = GetHostOverlappingElements(doc, hostObject);
        if (hostDataArray == null || !hostDataArray.Any())
            return new List<string>();
        // Unlike ReshapeFloorsFromMeshes, null meshes are not filtered out here before the list
        // goes to ShapeFloor.
        var hostdArray = hostDataArray.Select(p => CurveLoopGeometry.GetMeshFromElement(p)).ToList();
        if (hostdArray == null || !hostdArray.Any())
            return new List<string>();
        try
        {
            var uiDocument = new UIDocument(doc);
            new clShapeByTopography().ShapeFloor(new UIApplication(doc.Application), true, new List<ElementId>() { hostObject.Id }, hostdArray, 0, uiDocument.ActiveGraphicalView.Id, true, true, false, true, null, null, 0, 0, null, null, null, true, SketchHelpers.ToAlignFaceType(nGroup.AlignWithOption.RealName));
        }
        catch (Exception)
        {
        }
        return hostDataArray.Select(p => p.UniqueId).ToList();
    }

    //Return the first sketch line id and its midpoint
    internal static (string, XYZ) GetHostReferenceCurve(Document doc, HostObject hostObject)
    {
        (string, XYZ) switchInfo = new(string.Empty, XYZ.Zero);

        // Without a dependent sketch line, or when the first one is not a CurveElement, the result
        // stays as an empty string with XYZ.Zero. SaveBoundaryData stores this pair, and
        // GetTransformFromCurve later compares against it.
        var dependentIds = hostObject.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_SketchLines)).ToList();
        if (dependentIds.Any())
        {
            // Get midpoint as reference point
            if (doc.GetElement(dependentIds.First()) is CurveElement element)
            {
                var curve = element.GeometryCurve;
                switchInfo = new(element.UniqueId, curve.Evaluate(0.5, true));
            }
        }

        return switchInfo;
    }

    /// <summary>
    /// Builds the same descriptor as SaveBoundaryData from the settings and both loop trees, but
    /// with no reference ids or switch data, and writes nothing. IsSameData ignores those fields
    /// anyway. Returns null if any step throws.
    /// </summary>
    internal static BoundaryDescriptor BuildBoundaryData(Document doc, EnvPlantingSettings data, List<LoopNode> baseInfos, List<LoopNode> info)
    {
        try
        {
            var plantingData = data.GetPlantingGroup();
            var nOriginalCurves = GeometryTreeConverter.ToTreeNodes(baseInfos);
            var nBoundaryList = GeometryTreeConverter.ToTreeNodes(info);
            var tempData = new BoundaryDescriptor
            {
                GuidValue = plantingData.GuidValue,
                Name = plantingData.Name,
                GridSize = plantingData.GridSize,
                FloorId = plantingData.FloorRepresentation == null ? null : doc.GetElement(plantingData.FloorRepresentation.Id)?.UniqueId,
                AlignWith = plantingData.AlignWithOption.RealName,
                PlacingMethod = plantingData.PlacingMethod.RealName,
                CreateTypeSchedule = plantingData.CreateTypeSchedule,
                BoundaryGap = data.GetBoundaryGap(),
                BoundaryStyle = data.GetBoundaryStyle(),
                Types = plantingData.DisplayableTypes?.Select(type => new GroupTypeEntry
                {
                    TypeId = type.Type.Id,
                    RatioPercent = type.EditablePercent / 100,
                    PlantCount = type.RatioAmount,
                    NoOverlap = type.Spacing
                })?.ToList() ?? new List<GroupTypeEntry>(),
                SourceGeometryRoots = nOriginalCurves,
                GeometryRoots = nBoundaryList
            };
            return tempData;
        }
        catch(Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Two descriptors are the same when their scalar settings match exactly, their Types serialize
    /// to identical JSON, and both sets of geometry trees match regardless of order. Reference ids
    /// and switch fields are not compared, and a null on either side gives false.
    /// </summary>
    internal static bool IsSameData(BoundaryDescriptor n, BoundaryDescriptor old)
    {
        if (n == null || old == null)
            return false;

        if (n.GuidValue != old.GuidValue)
            return false;

        if (n.FloorId != old.FloorId)
            return false;

        if (n.Name != old.Name)
            return false;

        if (n.AlignWith != old.AlignWith)
            return false;

        if (n.PlacingMethod != old.PlacingMethod)
            return false;

        if (n.BoundaryStyle != old.BoundaryStyle)
            return false;

        if (n.GridSize != old.GridSize)
            return false;

        if(n.CreateTypeSchedule != old.CreateTypeSchedule)
            return false;

        if (n.BoundaryGap != old.BoundaryGap)
            return false;

        // Type entries are compared as JSON text, so the same entries in a different order count
        // as a change.
        var nTypeArray = Newtonsoft.Json.JsonConvert.SerializeObject(n.Types);
        var oTypeArray = Newtonsoft.Json.JsonConvert.SerializeObject(old.Types);

        if(nTypeArray != oTypeArray)
            return false;

        if (!AreIrregularPolygonsEqual(n.SourceGeometryRoots, old.SourceGeometryRoots))
            return false;

        if (!AreIrregularPolygonsEqual(n.GeometryRoots, old.GeometryRoots))
            return false;

        return true;
    }

    /// <summary>
    /// Matches the lists as multisets: each polygon in list1 must find an equal, still unused
    /// polygon in list2. Matches are removed, so duplicates need equal counts. Both null counts as
    /// equal, and one null does not.
    /// </summary>
    private static bool AreIrregularPolygonsEqual(List<PointNode> list1, List<PointNode> list2)
    {
        if (list1 == null && list2 == null)
            return true;
        if (list1 == null || list2 == null)
            return false;
        if (list1.Count != list2.Count)
            return false;

        var remaining = new List<PointNode>(list2);
        foreach (var poly in list1)
        {
            var match = remaining.FirstOrDefault(p => ArePolygonsEqual(poly, p));
            if (match == null)
                return false;
            remaining.Remove(match);
        }
        return true;
    }

    /// <summary>
    /// Polygons are equal when their point sets match and their child lists match recursively under
    /// the same order-free rule.
    /// </summary>
    private static bool ArePolygonsEqual(PointNode p1, PointNode p2)
    {
        if (!CheckPoints(p1.Points, p2.Points))
            return false;

        return AreIrregularPolygonsEqual(p1.Children, p2.Children);
    }

    /// <summary>
    /// Both point lists are sorted by X, then Y, then Z, and compared pairwise within 1e-6, so the
    /// same points in another order or winding count as equal. Example: (0,0,0), (1,0,0), (1,1,0)
    /// matches (1,1,0), (0,0,0), (1,0,0).
    /// </summary>
    private static bool CheckPoints(List<Point3D> list1, List<Point3D> list2)
    {
        if (list1 == null && list2 == null)
            return true;
        if (list1 == null || list2 == null)
            return false;
        if (list1.Count != list2.Count)
            return false;

        var ordered1 = list1.OrderBy(p => p.X).ThenBy(p => p.Y).ThenBy(p => p.Z).ToList();
        var ordered2 = list2.OrderBy(p => p.X).ThenBy(p => p.Y).ThenBy(p => p.Z).ToList();

        const double epsilon = 1e-6;
        for (int i = 0; i < ordered1.Count; i++)
        {
            var p1 = ordered1[i];
            var p2 = ordered2[i];
            if (Math.Abs(p1.X - p2.X) > epsilon) return false;
            if (Math.Abs(p1.Y - p2.Y) > epsilon) return false;
            if (Math.Abs(p1.Z - p2.Z) > epsilon) return false;
        }

        return true;
    }

    /// <summary>
    /// A boundary is valid when its net measure, the outline minus every child's measure, reaches
    /// the sum of 1/Density over the displayable types. Before that, a non-clip, non-Opening
    /// boundary with a positive gap is rejected when its net measure equals GetNetArea within
    /// 0.00001.
    /// </summary>
    internal static bool IsBoundaryValid(LoopNode boundary)
    {
        double totalArea = 0;
        // With no plane, no group or no Types, the required area stays 0.
        if (boundary.GetPlane()?.GetPlantingGroup()?.Types != null)
        {
            foreach (var type in boundary.GetPlane().GetPlantingGroup().DisplayableTypes)
            {
                totalArea += 1 / type.Density;
            }
        }
        var boundaryOperation = new BoundaryBuilder(boundary.GetPlane(), boundary.IsClip());
        var boundaryArea = 0d;
        boundaryArea = boundaryOperation.GetLoopMeasure(boundary.GetOutline(), false);
        if (boundary.GetChildren() != null && boundary.GetChildren().Any())
        {
            foreach (var geo in boundary.GetChildren())
            {
                var holeArea = boundaryOperation.GetLoopMeasure(geo.GetOutline(), true);
                boundaryArea -= holeArea;
            }
        }

        if (!boundary.IsClip() && boundary.GetPlane().GetBoundaryStyle() != BoundaryStyleType.Opening && boundary.GetPlane().GetBoundaryGap() > 0 && Math.Abs(boundaryArea - boundary.GetNetArea()) < 0.00001)
            return false;

        return boundaryArea >= totalArea;
    }

    /// <summary>
    /// Applies the same threshold as IsBoundaryValid, the sum of 1/Density over the displayable
    /// types, to an area given by the caller. With null settings, group or Types the threshold is
    /// 0, so any non-negative area passes.
    /// </summary>
    internal static bool HasRoomForPlants(double area, EnvPlantingSettings data)
    {
        double totalArea = 0;
        if (data != null && data.GetPlantingGroup() != null && data.GetPlantingGroup().Types != null)
        {
            foreach (var type in data.GetPlantingGroup().DisplayableTypes)
            {
                totalArea += 1 / type.Density;
            }
        }
        return area >= totalArea;
    }

    /// <summary>
    /// Returns a pure translation that moves the point stored at save time onto the midpoint of the
    /// element's first sketch line now. Example: a stored (10,0,0) and a current midpoint of
    /// (12,3,0) give origin (2,3,0). Identity comes back when no point was stored or no sketch line
    /// is found.
    /// </summary>
    internal static Transform GetTransformFromCurve(Document doc, Element element, BoundaryDescriptor eleItem)
    {
        var result = Transform.Identity;
        if (eleItem.ForTransformPoint != null)
        {
            var EnvSwitchFinalDependent = element.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_SketchLines)).ToList();
            if (EnvSwitchFinalDependent.Any())
            {
                // Get midpoint as reference point
                if (doc.GetElement(EnvSwitchFinalDependent.First()) is CurveElement element2)
                {
                    var curve = element2.GeometryCurve;
                    var evaluated = curve.Evaluate(0.5, true);
                    var translation = evaluated - new XYZ(eleItem.ForTransformPoint.X, eleItem.ForTransformPoint.Y, eleItem.ForTransformPoint.Z);
                    result.Origin = translation;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Linear search that compares GetIdentity rather than GetToken. It does not descend into
    /// children, so it expects a list that is already flattened.
    /// </summary>
    internal static LoopNode FindBoundaryByIdentity(List<LoopNode> flatUiList, Guid guid)
    {
        foreach (var uiBoundary in flatUiList)
        {
            if (uiBoundary.GetIdentity() == guid)
            {
                return uiBoundary;
            }
        }
        return null;
    }

    /// <summary>
    /// Depth-first search for the node whose direct children include target, compared by reference.
    /// Each root's whole subtree is finished before the next root. Returns null when target is a
    /// root or is absent.
    /// </summary>
    internal static LoopNode FindParentBoundary(List<LoopNode> rootList, LoopNode target)
    {
        foreach (var root in rootList)
        {
            // Check if current element contains the target child
            if (root.GetChildren().Any(p => p == target))
            {
                return root;
            }

            // Check child elements
            var result = FindParentBoundary(root.GetChildren(), target);
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }
}
