/*
 * Holds an ordered list of curve previews that form one chain, which may be open or a closed loop,
 * and answers queries over it: emptiness, validity, the nearest curve and the smallest distance to
 * a point. CreateTransformed builds a new chain from transformed copies of every curve and keeps
 * the closed-loop flag. DeleteFrom first hands the profile points of all curves to the curve
 * writer. It then deletes those curve elements that still resolve to live elements in the
 * document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class CurveChain
{
	private IList<CurvePreview> m_Curves;
	private readonly ICurveWriter m_CurveWriter;
	private readonly bool m_IsClosedLoop;
	public IList<CurvePreview> GetCurves()
	{
		return m_Curves;
	}
	public bool IsEmpty()
	{
		return !m_Curves.Any();
	}
	public bool IsClosedLoop()
	{
		return m_IsClosedLoop;
	}
	public bool AreAllCurvesValid()
	{
		return m_Curves.All(curve => curve.IsValid);
	}
	public IList<GeometryObject> ToGeometryObjects()
	{
		return m_Curves.Select(curve => curve.Curve).Cast<GeometryObject>().ToList();
	}
	public CurvePreview GetClosestCurve(XYZ referencePoint)
	{
		// The chain must not be empty, because First throws InvalidOperationException when there
		// are no curves.
		return m_Curves.OrderBy(curve => curve.Curve.Distance(referencePoint)).First();
	}
	public CurveChain CreateTransformed(Transform offset)
	{
		return new CurveChain(m_Curves.Select(curve => curve.CreateTransformed(offset)).ToList(), IsClosedLoop());
	}
	public double GetMinDistance(XYZ queryPoint)
	{
		// Min over an empty chain throws, as GetClosestCurve does.
		return m_Curves.Min(curve => curve.Curve.Distance(queryPoint));
	}
	public void DeleteFrom(Document document)
	{
		List<IProfilePoint> profilePoints = m_Curves.SelectMany(curve => curve.ProfilePoints).ToList();
		m_CurveWriter.WriteProfilePoints(document, profilePoints);
		List<ElementId> elementIds = m_Curves
			.Select(curve => curve.ElementId)
			.Where(elementId => IsValidElement(document, elementId))
			.ToList();
		// Delete runs only when at least one id survived the filter.
		if (!CollectionHelper.IsNullOrEmpty(elementIds))
		{
			document.Delete(elementIds);
		}
	}
	private bool IsValidElement(Document document, ElementId elementId)
	{
		if (elementId == null)
			return false;
		if (elementId.Equals(ElementId.InvalidElementId))
			return false;
		// A missing element or an invalidated object yields false.
		return document.GetElement(elementId)?.IsValidObject ?? false;
	}
}
