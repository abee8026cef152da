namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using System.Linq;

internal sealed class CostPathEvaluator
{
private readonly List<PointData> points = new List<PointData>();

private readonly double totalWeight = 0.0;

public CostPathEvaluator(List<PointData> vertices)
{
	points = vertices;
	// Sum of every Y, taken once here; later changes to Y do not update it.
	totalWeight = vertices.Sum((PointData a) => a.Y);
}

/// <summary>
/// Adds each Y onto its Z, picks the largest Z (first wins on ties), lowers that one by the total
/// and returns its X. Throws on an empty list.
/// </summary>
public double CalculateCost()
{
	foreach (PointData item in points)
	{
		item.Z += item.Y;
	}
	PointData best = points[0];
	for (int i = 1; i < points.Count; i++)
	{
		if (points[i].Z > best.Z)
		{
			best = points[i];
		}
	}
	best.Z -= totalWeight;
	return best.X;
}
}
