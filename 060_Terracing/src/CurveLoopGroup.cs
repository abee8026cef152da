/*
 * Wraps each CurveLoop of a list together with its list position, and records which loops hold all
 * the sample points of other loops. GroupNestedLoops creates one group per loop. It then tests
 * each loop's deduplicated points against every other loop chosen by IsOtherLoop, and writes the
 * outcome into the index, parent, child and outer fields of both groups. Outside that method,
 * these fields hold only what the setters store.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed partial class CurveLoopGroup
{
    private int index = 0;
    private CurveLoop curveLoop = null;
    /// <summary>
    /// -1 means no parent was assigned. It stays -1 for a lone loop and for any loop that no
    /// passing containment test reaches.
    /// </summary>
    private int parentIndex = -1;
    private List<int> childIndices = new List<int>();
    private bool isOuter = false;

    public CurveLoopGroup(int loopIndex, CurveLoop loop)
    {
        SetIndex(loopIndex);
        SetCurveLoop(loop);
    }

    private int GetIndex()
    {
        return index;
    }

    private void SetIndex(int value)
    {
        index = value;
    }

    public CurveLoop GetCurveLoop()
    {
        return curveLoop;
    }

    public void SetCurveLoop(CurveLoop value)
    {
        curveLoop = value;
    }

    public int GetParentIndex()
    {
        return parentIndex;
    }

    public void SetParentIndex(int value)
    {
        parentIndex = value;
    }

    /// <summary>
    /// Returns the field itself, not a copy, so adding to the returned list changes this group;
    /// GroupNestedLoops relies on that when it records children.
    /// </summary>
    public List<int> GetChildIndices()
    {
        return childIndices;
    }

    public void SetChildIndices(List<int> value)
    {
        childIndices = value;
    }

    public bool GetIsOuter()
    {
        return isOuter;
    }

    public void SetIsOuter(bool value)
    {
        isOuter = value;
    }

    public static List<CurveLoopGroup> GroupNestedLoops(List<CurveLoop> loops)
    {
        List<CurveLoopGroup> groups = new List<CurveLoopGroup>();
        for (int i = 0; i < loops.Count; i++)
        {
            groups.Add(new CurveLoopGroup(i, loops[i]));
        }

        // With zero or one loop no containment test runs, so every group keeps parent -1, an empty
        // child list and isOuter false.
        if (groups.Count > 1)
        {
            foreach (CurveLoopGroup currentGroup in groups)
            {
                List<CurveLoopGroup> others = groups.Where(g => IsOtherLoop(currentGroup, g)).ToList();
                List<XYZ> points = currentGroup.GetCurveLoop().Select(GetLoopPoint).ToList();
                points = CurveGeometry.DeduplicatePoints(points);

                foreach (CurveLoopGroup other in others)
                {
                    int insideCount = 0;
                    foreach (XYZ point in points)
                    {
                        if (GeometryHelpers2.IsPointInCurveLoop(point, other.GetCurveLoop()))
                        {
                            insideCount++;
                        }
                    }

                    // The test passes only when every sample point lies inside the other loop; an
                    // empty point list also passes, because 0 equals 0. The Contains check keeps
                    // the child list free of duplicates. A later passing test overwrites other's
                    // parent index, so the last current group in list order that passes is the one
                    // kept.
                    if (insideCount.Equals(points.Count))
                    {
                        if (!currentGroup.GetChildIndices().Contains(other.GetIndex()))
                        {
                            currentGroup.GetChildIndices().Add(other.GetIndex());
                        }
                        other.SetIsOuter(true);
                        other.SetParentIndex(currentGroup.GetIndex());
                    }
                }
            }
        }

        return groups;
    }
}
