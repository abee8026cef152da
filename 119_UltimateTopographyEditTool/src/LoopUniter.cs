/*
 * Unites a group's curve loops against a top point made from the group origin and a height taken
 * from the first curve. The document is stored first. Then one R-tree is built from all the loops
 * and shared while each loop is visited in order.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleRegionFactoryNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class LoopUniter : IContoursUniter
{
	private readonly ILineFilter lineFilter;

	private Autodesk.Revit.DB.Document _document;

	public LoopUniter(ILineFilter lineFilter)
	{
		this.lineFilter = lineFilter;
	}

	public CurveLoop UniteLoops(Autodesk.Revit.DB.Document document, TestGroup group, ILineFilter filter)
	{
		IList<CurveLoop> curveLoops = group.CurveLoops;
		XYZ origin = group.Origin;
		CurveLoop curveLoop = curveLoops.FirstOrDefault();
		// Height is the Z of the first curve's start point in the first loop, or 0.0 if there are
		// no loops or that loop is empty. For example, origin (5, 7, 0) and a start Z of 12 give a
		// top point of (5, 7, 12).
		double num = ((curveLoop != null) ? curveLoop.FirstOrDefault()?.GetEndPoint(0).Z : null) ?? 0.0;
		XYZ topPoint = new XYZ(origin.X, origin.Y, num);
		return Unite(document, curveLoops, topPoint);
	}

	private CurveLoop Unite(Autodesk.Revit.DB.Document document, IList<CurveLoop> curveLoops, XYZ topPoint)
	{
		SetApplicationDoc(document);
		// Built once from every loop, before any loop is visited.
		RTree<Curve> acceptableCrvesRTree = GetAcceptableCrvesRTree(curveLoops);
		foreach (CurveLoop curveLoop in curveLoops)
		{
			ConstructVisibleRegion(curveLoop, acceptableCrvesRTree, topPoint);
		}
		return CurveLoop.Create(new List<Curve>());
	}

	private VisibleRegion ConstructVisibleRegion(CurveLoop curveLoop, RTree<Curve> tree, XYZ topPoint)
	{
		return null;
	}

	private void SetApplicationDoc(Autodesk.Revit.DB.Document document)
	{
		_document = document;
	}
}
