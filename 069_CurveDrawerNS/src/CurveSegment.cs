/*
 * Holds one drawn segment: its point, optional curve, settings, lock and visibility state, and
 * vertex points.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;

internal sealed partial class CurveSegment
{
	private BillboardTextTool textTool;
	private XYZ point;
	private bool isLocked;
	private CurveSettings curveSettings;
	private Curve curve;
	private bool isVisible = true;
	private List<VertexPoint> vertexPoints = new List<VertexPoint>();

	public CurveSegment(XYZ point, Curve curve = null)
	{
		SetPoint(point);
		SetCurve(curve);
	}

	/// <summary>
	/// Created lazily on first read, so the getter never returns null, even after null has been
	/// assigned.
	/// </summary>
	public CurveSettings CurveSettings
	{
		get
		{
			if (curveSettings == null)
			{
				curveSettings = new CurveSettings();
			}
			return curveSettings;
		}
		set
		{
			curveSettings = value;
		}
	}
}
