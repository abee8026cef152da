/*
 * Previews a straight or arced curve between the first two picked points as a topography-category
 * DirectShape and places point markers sampled along that curve. EditTopo(Document) must come
 * first, since it sets the document and an empty marker list that every later marker step reads.
 * EditTopo(IList<XYZ>) supplies the points, and EditTopo(int, double) then builds the curve, the
 * preview and the markers inside one transaction. The preview shape is reused between calls, while
 * markers are deleted and recreated on each edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyCurveTool : ITopoEditor
{
	public TopographyCurveTool(ICurveLengthCalculator i, IInterfaceManager x, ITopoPointEditor y)
	{
		this.curveLengthCalculator = i;
		this.interfaceManager = x;
		this.pointEditor = y;
	}

	/// <summary>
	/// i is the marker count handed to SamplePoints and x the bend factor handed to CreatePreview.
	/// With no picked points no transaction is opened, and false tells the caller that no edit
	/// happened.
	/// </summary>
	public bool EditTopo(int i, double x)
	{
		IList<XYZ> list = this.pickedPoints;
		if (list == null || !list.Any<XYZ>())
		{
			return false;
		}
		using (Transaction transaction = new Transaction(this.document))
		{
			transaction.Start(ResourceCache.bhv(2099180988));
			this.CreatePreview(this.pickedPoints, x);
			this.UpdateMarkers(i);
			transaction.Commit();
		}
		return true;
	}

	private void UpdateMarkers(int i)
	{
		this.DeleteMarkers();
		this.markers = this.CreateMarkers(i);
		this.MoveMarkers();
	}

	private void MoveMarkers()
	{
		foreach (ITopoPoint marker in this.markers)
		{
			marker.__n92aa77eb7c706471323250e4();
		}
	}

	private IList<ITopoPoint> CreateMarkers(int i)
	{
		TopographySurface value = this.document.GetElement(this.pointEditor.__nf4f4bf3a1c15412a4984efe1()) as TopographySurface;
		return this.SamplePoints(this.curve, i, value).Select(new Func<XYZ, TopoPointMarker>(this.CreateMarker)).Cast<ITopoPoint>().ToList<ITopoPoint>();
	}

	private void DeleteMarkers()
	{
		List<ElementId> ids = this.markers.Select((ITopoPoint x) => x.__n23ed3e8a9e4b7d03097645b8()).Where((ElementId x) => !x.Equals(ElementId.InvalidElementId)).ToList<ElementId>();
		if (CollectionHelper.bhg<ElementId>(ids))
		{
			this.document.Delete(ids);
		}
	}

	private void CreatePreview(IList<XYZ> i, double x)
	{
		// A bend factor below 0.05 in magnitude gives a straight line. For example, 0.03 and -0.04
		// both give a Line, while 0.05 gives an Arc.
		this.curve = (this.IsStraight(x) ? this.CreateLine(i) : this.CreateArc(i, x));
		if (this.curve == null)
		{
			return;
		}
		this.interfaceManager.SetLineStyle(this.curve, InnerLineStyle.Sketch);
		// Reusing the existing DirectShape means repeated edits replace its geometry instead of
		// adding another element.
		this.previewShape = this.GetOrCreateShape();
		this.previewShape.SetShape(new List<GeometryObject>
		{
			this.curve
		});
	}

	private IList<XYZ> SamplePoints(Curve i, int x, TopographySurface y)
	{
		IList<double> list = this.curveLengthCalculator.MeasureCurve(y, i);
		if (!this.HasCrossings(list))
		{
			return this.SampleUniformly(i, x);
		}
		// With interior crossings, each span between the curve ends and crossings receives x-1 interior points.
		return this.SampleBetweenParameters(i, new[] { 0.0 }.Concat(list).Concat(new[] { 1.0 }).ToList<double>(), x - 1);
	}

	/// <summary>
	/// Each adjacent pair of normalized parameters forms a span. Each span adds y+1 points spaced
	/// at equal steps from its start, then its end, so a shared boundary appears twice. Example
	/// with crossings [0.4] and x=3: y=2, the span 0 to 0.4 yields 0, 0.133, 0.267 and 0.4, and the
	/// span 0.4 to 1 yields 0.4, 0.6, 0.8 and 1.
	/// </summary>
	private IList<XYZ> SampleBetweenParameters(Curve i, IList<double> x, int y)
	{
		List<XYZ> result = new List<XYZ>();
		for (int j = 1; j < x.Count; j++)
		{
			double start = x[j - 1];
			double num = x[j];
			// Spans narrower than 0.01 in parameter are skipped, which drops the empty span when a
			// crossing sits exactly at 0 or 1.
			if (Math.Abs(start - num) >= 0.01)
			{
				double step = (num - start) / (y + 1.0);
				List<XYZ> list = Enumerable.Range(0, y + 1).Select((int k) => start + k * step).Select((double p) => i.Evaluate(p, true)).ToList<XYZ>();
				list.Add(i.Evaluate(num, true));
				result.AddRange(list);
			}
		}
		return result;
	}

	private bool HasCrossings(IList<double> i)
	{
		return i.Any((double x) => x > 0.0 && x < 1.0);
	}

	/// <summary>
	/// Gives x interior points plus both ends. For x=3 the step is 0.25, giving parameters 0, 0.25,
	/// 0.5 and 0.75 and then the end point, five points in all.
	/// </summary>
	private IList<XYZ> SampleUniformly(Curve i, int x)
	{
		double step = 1.0 / (x + 1.0);
		List<XYZ> list = Enumerable.Range(0, x + 1).Select((int k) => k * step).Select((double p) => i.Evaluate(p, true)).ToList<XYZ>();
		list.Add(i.GetEndPoint(1));
		return list;
	}

	private DirectShape GetOrCreateShape()
	{
		if (!this.HasPreview())
		{
			return this.CreateShape();
		}
		return this.previewShape;
	}

	private DirectShape CreateShape()
	{
		return DirectShape.CreateElement(this.document, new ElementId(BuiltInCategory.OST_Topography));
	}

	/// <summary>
	/// The third point lies off the chord midpoint, along the horizontal perpendicular Z×chord, at
	/// x times half the chord length, and the sign of x picks the side. For ends (0,0,0) and
	/// (10,0,0) with x=0.5, the midpoint is (5,0,0), the half-length is 5 and the perpendicular is
	/// (0,1,0), giving (5,-2.5,0). With x=1 the arc would be a semicircle.
	/// </summary>
	private Curve CreateArc(IList<XYZ> i, double x)
	{
		XYZ xyz = i[1] - i[0];
		XYZ xyz2 = XYZ.BasisZ.CrossProduct(xyz).Normalize();
		XYZ xyz3 = i[0] + xyz * 0.5;
		double num = xyz3.DistanceTo(i[0]);
		XYZ xyz4 = xyz3 - xyz2 * x * num;
		return Arc.Create(i[0], i[1], xyz4);
	}

	private Curve CreateLine(IList<XYZ> i)
	{
		return Line.CreateBound(i[0], i[1]);
	}

	private bool IsStraight(double i)
	{
		return Math.Abs(i) < 0.05;
	}

	public void DeletePreview()
	{
		if (this.HasPreview())
		{
			this.document.Delete(this.previewShape.Id);
		}
	}

	private bool HasPreview()
	{
		return this.previewShape != null && this.previewShape.IsValidObject && !this.previewShape.Id.Equals(ElementId.InvalidElementId);
	}

	IList<ITopoPoint> ITopoEditor.GetPoints()
	{
		return this.markers;
	}

	public void EditTopo(Document i)
	{
		this.document = i;
		this.markers = new List<ITopoPoint>();
	}

	public void EditTopo()
	{
		this.markers = new List<ITopoPoint>();
	}

	public void ResetEditor()
	{
		this.RemovePreview();
	}

	private void RemovePreview()
	{
		if (!this.HasPreview())
		{
			return;
		}
		this.document.Delete(this.previewShape.Id);
	}

	public void CommitEdits()
	{
		List<ElementId> ids = this.markers.Select((ITopoPoint x) => x.__n23ed3e8a9e4b7d03097645b8()).Where((ElementId x) => !x.Equals(ElementId.InvalidElementId)).ToList<ElementId>();
		if (CollectionHelper.bhg<ElementId>(ids))
		{
			this.document.Delete(ids);
		}
	}

	public void EditTopo(IList<XYZ> i)
	{
		this.pickedPoints = i;
	}

	public void ClearPoints()
	{
		this.pickedPoints = new List<XYZ>();
	}

	private TopoPointMarker CreateMarker(XYZ i)
	{
		return new TopoPointMarker(this.document, i);
	}

	private readonly ICurveLengthCalculator curveLengthCalculator;

	private readonly IInterfaceManager interfaceManager;

	private readonly ITopoPointEditor pointEditor;

	private Document document;

	private DirectShape previewShape;

	private IList<ITopoPoint> markers;

	private IList<XYZ> pickedPoints;

	private Curve curve;
}
