/*
 * Holds the triangles that belong to one host element, along with their outline as closed line
 * groups. Both constructors mark every triangle as Bottom and stamp it with the host id. The first
 * constructor builds the line groups from edges that only one triangle has. The second takes given
 * groups. Either way, only groups whose area is over 0.001 are kept. Instance ids come from one
 * static counter that every construction advances.
 */
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class HostedTriangleSet
{
    private readonly Document document_;

    private readonly IList<ITriangle> triangles_;

    private readonly IList<IList<IRevitLine>> lineGroups_;

    private readonly ElementId hostElementId_;

    /// <summary>
    /// Shared by all instances; each construction takes its current value and then increments it,
    /// so the first id is 0.
    /// </summary>
    public static int instanceCounter;

    private readonly int instanceId_;

    public HostedTriangleSet(IList<ITriangle> triangles, Document document, ElementId hostElementId)
    {
        // The host id is set before AssignHost runs at the end of the constructor, which copies it
        // onto each triangle.
        hostElementId_ = hostElementId;
        instanceId_ = NextInstanceId();
        document_ = document;
        // The triangles are assigned before MarkAsBottom and BuildLineGroups, since both read them
        // through GetTriangles.
        triangles_ = triangles;
        MarkAsBottom();
        lineGroups_ = BuildLineGroups();
        AssignHost();
    }

    public HostedTriangleSet(IList<ITriangle> triangles, IList<IList<IRevitLine>> lineGroups, Document document, ElementId hostElementId)
    {
        instanceId_ = NextInstanceId();
        document_ = document;
        triangles_ = triangles;
        MarkAsBottom();
        lineGroups_ = FilterLineGroups(lineGroups);
        // This must come before AssignHost, which reads it.
        hostElementId_ = hostElementId;
        AssignHost();
    }

    public IList<ITriangle> GetTriangles()
    {
        return triangles_;
    }

    public IList<IList<IRevitLine>> GetLineGroups()
    {
        return lineGroups_;
    }

    public ElementId GetHostElementId()
    {
        return hostElementId_;
    }

    public int GetInstanceId()
    {
        return instanceId_;
    }

    private void AssignHost()
    {
        foreach (ITriangle triangle in GetTriangles())
        {
            triangle.HostElementId = GetHostElementId();
        }
    }

    private void MarkAsBottom()
    {
        foreach (ITriangle triangle in GetTriangles())
        {
            triangle.Type = TriType.Bottom;
        }
    }

    private int NextInstanceId()
    {
        return instanceCounter++;
    }

    private void MarkAsBottom(IList<ITriangle> triangles, ElementId hostElementId)
    {
        foreach (ITriangle triangle in triangles)
        {
            triangle.Type = TriType.Bottom;
            triangle.HostElementId = hostElementId;
        }
    }

    /// <summary>
    /// The outline of the triangles (the edges that only one triangle has), chained into groups that have area.
    /// </summary>
    private IList<IList<IRevitLine>> BuildLineGroups()
    {
        List<IRevitLine> edges = GetTriangles().SelectMany(triangle => triangle.Borders).ToList();
        // Each edge counts itself, so a count of 1 means no other triangle has a matching edge
        // within 1e-05. Example: a square split into two triangles has 6 edges. The diagonal
        // appears twice and is dropped, which leaves the 4 sides to chain.
        List<IRevitLine> outline = edges.Where(edge => edges.Count(other => other.AreSame(edge, 1e-05)) == 1).ToList();
        return FilterLineGroups(new GeometryHelpers().ChainLines(outline));
    }

    private IList<IList<IRevitLine>> FilterLineGroups(IList<IList<IRevitLine>> lineGroups)
    {
        return lineGroups.Where(IsValidGroup).ToList();
    }

    private bool IsValidGroup(IList<IRevitLine> group)
    {
        return HasArea(group);
    }

    private bool HasArea(IList<IRevitLine> group)
    {
        // The start points of the lines serve as the polygon's vertices. A group at or below 0.001
        // is treated as degenerate and dropped.
        return new GeometryHelpers().GetAbsoluteArea(group.Select(line => line.StartPoint).ToList()) > 0.001;
    }

    public bool HasAnyLineGroups()
    {
        IList<ITriangle> triangles = GetTriangles();
        bool hasTriangles;
        // False for null or empty triangles, and also for null or empty groups.
        if (triangles == null)
        {
            hasTriangles = false;
        }
        else
        {
            hasTriangles = triangles.Any();
        }
        if (hasTriangles)
        {
            IList<IList<IRevitLine>> groups = GetLineGroups();
            if (groups == null)
            {
                return false;
            }
            return groups.Any();
        }
        return false;
    }

    /// <summary>The line groups moved out by the offset (the container's line offsetter); unchanged for none.</summary>
    public IList<IList<IRevitLine>> GetOffsetLines(double offset)
    {
        // An offset under 1e-05 in size returns the stored groups themselves, not a new list.
        if (IsZero(offset))
            return GetLineGroups();
        ILineOffsetter offsetter = DependencyContainer.GetLineOffsetter();
        return GetLineGroups().Select(group => offsetter.OffsetLines(group, offset)).ToList();
    }

    public static HostedTriangleSet CreateEmpty(ElementId hostElementId)
    {
        // The set has no triangles and a null document, so the draw methods have no document to
        // draw into.
        return new HostedTriangleSet(new List<ITriangle>(), null, hostElementId);
    }

    private bool IsZero(double value)
    {
        return Math.Abs(value) < 1e-05;
    }

    public void DrawTriangles()
    {
        new GeometryHelpers().CreateTriangleShapes(document_, GetTriangles(), 1d);
    }

    public void DrawLineGroups(bool flag)
    {
        foreach (IList<IRevitLine> group in GetLineGroups())
        {
            new GeometryHelpers().CreateLineElements(document_, group, flag);
        }
    }
}
