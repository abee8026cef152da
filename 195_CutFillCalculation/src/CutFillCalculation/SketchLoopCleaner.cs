using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace CutFillCalculation
{
	/// <summary>
	/// Sketch Helper
	/// </summary>
	internal sealed class SketchLoopCleaner
	{
		double _sLengthTol;

		Autodesk.Revit.DB.Sketch _sketch;
		List<CurveLoop> _curveLoops = new List<CurveLoop>();

		public List<CurveLoop> CleanedLoops = new List<CurveLoop>();

		public SketchLoopCleaner(Sketch s)
		{
			// Segments shorter than this cannot be built as Revit lines.
			_sLengthTol = s.Document.Application.ShortCurveTolerance;
			_sketch = s;
			_curveLoops = CurveSampling.GetSketchLoops(s);

			foreach (var item in _curveLoops)
			{
				//Check if this cloved loop contains only line
				if (!item.All(p => p is Line))
				{
					//Thicken CurveLoop
					var cl = closedCurveThicken(item);
					var newCl = shortenLines(cl);

					CleanedLoops.Add(newCl);
				}
				else
				{ CleanedLoops.Add(item); }
			}
		}

		private CurveLoop closedCurveThicken(CurveLoop cl)
		{
			try
			{
				// Offset by 10 mm (in feet); on failure the original loop is returned unchanged.
				cl = CurveLoop.CreateViaOffset(cl, 0.03280839895013123, XYZ.BasisZ.Negate());
			}
			catch (Exception)
			{

			}

			return cl;
		}

		private CurveLoop shortenLines(CurveLoop cl)
		{
			//Get all XYZ from CurveLoop
			var points = cl.SelectMany(curve => curve.Tessellate()).ToList();

			//Delete One Of XYZs if that XYZ is too close to after XYZ
			int i = 0;

			while (i < points.Count)
			{
				// Wraps to the first point so the closing segment is also checked.
				var j = i.Equals(points.Count - 1) ? 0 : i + 1;
				if (points[i].DistanceTo(points[j]) >= _sLengthTol)
				{
					i++;
					continue;
				}
				// i is not advanced, so the next neighbour is compared to the same point.
				points.RemoveAt(j);
			}

			CurveLoop curveLoop = new CurveLoop();
			//Recreate a new CurveLoop from XYZ points
			for (i = 0; i < points.Count; i++)
			{
				var m = i.Equals(points.Count - 1) ? 0 : i + 1;
				// Consecutive points are at least the short-curve tolerance apart, which
				// CreateBound needs.
				var bline = Line.CreateBound(points[i], points[m]);
				curveLoop.Append(bline);
			}

			return curveLoop;
		}
	}
}
