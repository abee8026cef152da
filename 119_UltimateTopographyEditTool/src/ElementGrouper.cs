/*
 * Arranges boundaries into a containment tree one level at a time. Each pass takes the remaining
 * boundaries that lie inside no other remaining boundary and removes them. It then makes each of
 * them a child of the previous pass's boundary that contains it.
 */
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ElementGrouper : IPointCollectionWriter
{
    public void AddPoints(IList<Boundary> boundaries)
    {
        List<Boundary> remaining = boundaries.ToList();
        IList<Boundary> previousLevel = new List<Boundary>();

        // Worked example: A contains B, and B contains C. The first pass takes [A]. The second
        // takes [B] and attaches it to A. The third takes [C] and attaches it to B.
        while (!CollectionHelper.IsNullOrEmpty(remaining))
        {
            IList<Boundary> currentLevel = GetOutermostBoundaries(remaining);
            remaining = remaining.Except(currentLevel).ToList();
            AssignChildren(previousLevel, currentLevel);
            previousLevel = currentLevel;
        }
    }

    private IList<Boundary> GetOutermostBoundaries(List<Boundary> remaining)
    {
        return remaining.Where(boundary => IsOutermost(boundary, remaining)).ToList();
    }

    private bool IsOutermost(Boundary candidate, List<Boundary> boundaries)
    {
        return boundaries.Where(other => IsOtherBoundary(candidate, other)).ToList()
            .All(other => IsOutside(candidate, other));
    }

    private void AssignChildren(IList<Boundary> parents, IList<Boundary> children)
    {
        foreach (Boundary parent in parents)
        {
            List<Boundary> containedBoundaries = children.Where(child => IsInside(parent, child)).ToList();
            parent.SetChildren(containedBoundaries);
            // A child claimed by one parent is removed, so later parents on the same level cannot
            // claim it. A child inside no parent gets no parent.
            children = children.Except(containedBoundaries).ToList();

            foreach (Boundary child in containedBoundaries)
            {
                child.SetParent(parent);
            }
        }
    }
}
