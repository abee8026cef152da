/*
 * Works out which surface loops enclose which and sorts them into nesting levels. BuildConnections
 * stores the document, indexes every loop's bounds in an R-tree, links each overlapping pair where
 * one loop encloses the other, then assigns levels. The stored document is shared state that
 * GetProbePoint reads, so it is set before any linking. The releasable is polled between steps,
 * and a cancelled run returns early with loops only partly linked or levelled. ResolveConnections
 * runs the same steps and returns only the loops whose HasState is true.
 */
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using RTree;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class ConnectivityResolver : GeometryHelper
{
    private readonly IReleasable releasable_;

    private Document document_;

    public ConnectivityResolver(IReleasable releasable)
    {
        releasable_ = releasable;
    }

    public void BuildConnections(Document document, IList<SurfaceLoop> loops)
    {
        SetDocument(document);
        RTree<SurfaceLoop> tree = BuildIndex(loops);
        LinkNeighbours(tree, loops);
        if (IsCancelled())
        {
            return;
        }
        AssignLevels(loops);
    }

    public IList<SurfaceLoop> ResolveConnections(Document document, IList<SurfaceLoop> loops)
    {
        BuildConnections(document, loops);
        // The filter runs after levelling, so it sees whatever state AssignLevels reached,
        // including a run cut short by cancellation.
        return loops.Where(HasState).ToList();
    }

    private bool HasState(SurfaceLoop loop)
    {
        return loop.HasState();
    }

    private void SetDocument(Document document)
    {
        document_ = document;
    }

    private void CreateModelElements(Document document, IList<SurfaceLoop> loops)
    {
        foreach (SurfaceLoop loop in loops)
        {
            loop.CreateModelElement(document);
        }
    }

    private void AssignLevels(IList<SurfaceLoop> loops)
    {
        HashSet<SurfaceLoop> remaining = loops.ToHashSet();
        List<SurfaceLoop> current;
        // Starts at -1 so the first pass gives level 0.
        int level = -1;
        while (remaining.Any())
        {
            if (IsCancelled())
            {
                return;
            }
            level++;
            current = remaining.Where(loop => IsRootLoop(loop)).ToList();
            SetState(current, level);
            // With no root left, the loops still in the set get no level from this method.
            if (!CollectionChecks.HasItems(current))
            {
                break;
            }
            // Each parent is taken out as an encloser of the remaining loops; loops left with no
            // enclosing loop become its children. Children are removed from the set before the
            // next parent runs, so each loop goes to only one parent. Example: A encloses B and C,
            // and B encloses C. Pass 0 gives A level 0 and makes B its child, while C still has B.
            // Removing B frees C, so pass 1 gives C level 1. B is recorded as A's child but is
            // never passed to SetState.
            RemoveAll(remaining, current);
            List<SurfaceLoop> children;
            List<SurfaceLoop> allChildren = new List<SurfaceLoop>();
            foreach (SurfaceLoop parent in current)
            {
                RemoveEnclosing(remaining, parent);
                children = remaining.Where(loop => IsFreedLoop(loop)).ToList();
                parent.SetChildLoops(children);
                allChildren.AddRange(children);
                RemoveAll(remaining, children);
            }
            // Taking the children out as enclosers lets the loops inside them become roots on the
            // next pass.
            foreach (SurfaceLoop child in allChildren)
            {
                RemoveEnclosing(remaining, child);
            }
        }
    }

    private void SetState(List<SurfaceLoop> loops, int state)
    {
        foreach (SurfaceLoop loop in loops)
        {
            loop.SetState(state);
        }
    }

    private void RemoveEnclosing(HashSet<SurfaceLoop> loops, SurfaceLoop enclosing)
    {
        foreach (SurfaceLoop loop in loops)
        {
            loop.RemoveEnclosingLoop(enclosing);
        }
    }

    private void RemoveAll(HashSet<SurfaceLoop> loops, List<SurfaceLoop> toRemove)
    {
        foreach (SurfaceLoop loop in toRemove)
        {
            loops.Remove(loop);
        }
    }

    private void LinkNeighbours(RTree<SurfaceLoop> tree, IList<SurfaceLoop> loops)
    {
        foreach (SurfaceLoop loop in loops)
        {
            if (IsCancelled())
            {
                return;
            }
            // ToList copies the R-tree hits before the loops are linked. Only loops whose bounds
            // intersect are tested, and a loop is never tested against itself.
            foreach (SurfaceLoop other in tree.Intersects(loop.GetBounds()).Where(candidate => candidate != loop).ToList())
            {
                if (Encloses(loop, other))
                {
                    loop.AddEnclosedLoop(other);
                    other.AddEnclosingLoop(loop);
                }
            }
        }
    }

    private bool IsCancelled()
    {
        return releasable_.IsReleased();
    }

    /// <summary>
    /// The test stops if the pair is already linked in either direction. Loops with the same lines
    /// count as enclosing, so the loop that comes first in the list ends up enclosing the other.
    /// When the reverse test also holds, neither loop encloses the other.
    /// </summary>
    private bool Encloses(SurfaceLoop outer, SurfaceLoop inner)
    {
        if (outer.IsEnclosedBy(inner) || inner.IsEnclosedBy(outer))
        {
            return false;
        }
        if (outer.HasSameLines(inner))
        {
            return true;
        }
        if (outer.IsEnclosing(inner) && Encloses(inner, outer))
        {
            return false;
        }
        EnvPoint probe = GetProbePoint(outer, inner);
        if (probe == null)
        {
            return false;
        }
        return outer.ContainsPoint(probe);
    }

    /// <summary>
    /// The probe point is the midpoint of a shared line, or the inner loop's centre if there is
    /// none. Example: a shared line from (0,0) to (4,2) gives the probe (2,1).
    /// </summary>
    private EnvPoint GetProbePoint(SurfaceLoop outer, SurfaceLoop inner)
    {
        IRevitLine shared = inner.FindSharedLine(outer);
        if (shared == null)
        {
            return inner.GetCenterPoint(document_);
        }
        return (shared.StartPoint + shared.EndPoint) * 0.5;
    }

    private bool SharesAnyLine(SurfaceLoop loop, SurfaceLoop other)
    {
        return loop.GetLines().Any(line => IsLineOf(line, other));
    }

    /// <summary>A loop that no loop left in the set encloses.</summary>
    private static bool IsRootLoop(SurfaceLoop loop) => !loop.HasEnclosingLoops();

    /// <summary>A loop whose enclosing loops have all been taken out of the set.</summary>
    private static bool IsFreedLoop(SurfaceLoop loop) => !loop.HasEnclosingLoops();

    private static bool IsLineOf(IRevitLine line, SurfaceLoop loop) => loop.ContainsLine(line);

    private RTree<SurfaceLoop> BuildIndex(IList<SurfaceLoop> loops)
    {
        RTree<SurfaceLoop> tree = new RTree<SurfaceLoop>();
        foreach (SurfaceLoop loop in loops)
        {
            tree.Add(loop.GetBounds(), loop);
        }
        return tree;
    }
}
