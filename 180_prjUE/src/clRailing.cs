/*
 * Builds 2D outline geometry for one Revit railing, measured against the stored curve CrvZ0, and
 * turns it into filled regions or a detail-item family. The constructor decides whether the
 * railing should be drawn and fills geometry through GetRailingGeometry. That method takes a top
 * path, trims it at the railing's two ends with cutTopWallForRailing, and smooths vertical steps
 * in railingProjection. It then splits the path in parseTopWall and closes each piece into a loop
 * in GetRailingCurves. drawRailing or CreateDetailComponent later reads geometry. Several helpers
 * choose between the Old and New GeomUtils calls by checking whether the host application's
 * version number is below 2027.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using RentaVex;
using Cls_Axis;
using static clPhases;
using EnvDimensionManager;
using MatInform;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using prjUE;
using FenriTro.Refactoring.Railing;

namespace prjUE
{
	/// <summary>
	/// Holds the state that later drawing calls read: id, CrvZ0 and pInsertRailing come from the
	/// constructor, and geometry stays null when the railing is skipped.
	/// </summary>
	public class clRailing
	{
		public ElementId id;

		/// <summary>
		/// Each inner list is one closed outline from GetRailingCurves, after the constructor has
		/// mapped each curve onto wlc and dropped the ones that could not be mapped.
		/// </summary>
		public List<List<Curve>> geometry;

		public double InsertZ;

		private Document doc;

		private UIApplication uiapp;

		private string tmpFamilyName;

		public Curve CrvZ0;

		/// <summary>
		/// True only when the railing is visible in V3D, hasRailing finds its path near CrvZ0, and
		/// the parameter-value check against halfWeightOfWall does not rule it out.
		/// </summary>
		public bool bNeedDraw;

		public XYZ pInsertRailing;

		/// <summary>
		/// The railing's built-in parameter is read once. It may be zeroed while the geometry is
		/// taken and is written back before the constructor ends. geometry is left null whenever
		/// nothing is to be drawn.
		/// </summary>
		public clRailing(Document doc1, UIApplication uiapp1, ElementId idRailing, Curve CrvZ01, XYZ pInsertRailing1, double halfWeightOfWall, bool DrawRailingWithBigOffset, List<Curve> BaseFrame3d, Curve wlc, Wall WW, Curve CorrectCurveReference, View3D V3D)
		{
			tmpFamilyName = "DetailItem";
			bNeedDraw = false;
			id = idRailing;
			doc = doc1;
			uiapp = uiapp1;
			CrvZ0 = CrvZ01;
			pInsertRailing = pInsertRailing1;
			Railing railing = (Railing)doc.GetElement(id);
			// The value is kept in num so that each exit can write back the value the railing had
			// on entry.
			double num = railing.get_Parameter((BuiltInParameter)(-1152300L)).AsDouble();
			if (clPhases.IsElementVisibleInView(V3D, railing))
			{
				// With big-offset drawing on, a non-zero value is set to zero and the document is
				// regenerated, so GetPath and the geometry calls that follow see the zeroed
				// railing.
				if (DrawRailingWithBigOffset && num != 0.0)
				{
					railing.get_Parameter((BuiltInParameter)(-1152300L)).Set(0.0);
					doc.Regenerate();
				}
				bNeedDraw = hasRailing((List<Curve>)railing.GetPath(), halfWeightOfWall);
				// Without big-offset drawing, a railing whose parameter magnitude exceeds
				// halfWeightOfWall is skipped. For example, a value of -0.5 with halfWeightOfWall
				// 0.3 gives Math.Abs 0.5 > 0.3, so bNeedDraw becomes false.
				if (!DrawRailingWithBigOffset && Math.Abs(num) > halfWeightOfWall)
				{
					bNeedDraw = false;
				}
			}
			else
			{
				bNeedDraw = false;
			}
			if (bNeedDraw)
			{
				try
				{
					// An exception here leaves geometry null, and the next check treats that as
					// nothing to draw.
					geometry = GetRailingGeometry(BaseFrame3d, wlc, WW, CorrectCurveReference);
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				if (Information.IsNothing(geometry))
				{
					if (DrawRailingWithBigOffset)
					{
						// Restores the saved value before the early return, because the restore at
						// the end of the constructor is not reached on this path.
						railing.get_Parameter((BuiltInParameter)(-1152300L)).Set(num);
						doc.Regenerate();
					}
					return;
				}
				int num2 = geometry.Count - 1;
				for (int i = 0; i <= num2; i++)
				{
					// Walking each list backwards lets RemoveAt drop a curve without shifting the
					// indices that are still to be visited.
					for (int num3 = geometry[i].Count - 1; num3 >= 0; num3--)
					{
						try
						{
							// A curve that IsReversed reports as running against CrvZ0 is reversed
							// before PointsFromCrvToLn maps it onto wlc. A null result or an
							// exception removes the curve.
							Curve curve = ((!mGeometricG.IsReversed(CrvZ0, geometry[i][num3])) ? mFunction.PointsFromCrvToLn(doc, geometry[i][num3], wlc, 0.0, true) : mFunction.PointsFromCrvToLn(doc, geometry[i][num3].CreateReversed(), wlc, 0.0, true));
							if (!Information.IsNothing(curve))
							{
								geometry[i][num3] = curve;
							}
							else
							{
								geometry[i].RemoveAt(num3);
							}
						}
						catch (Exception ex3)
						{
							ProjectData.SetProjectError(ex3);
							geometry[i].RemoveAt(num3);
							ProjectData.ClearProjectError();
						}
					}
				}
			}
			// Runs on every path that reaches this point, so a value zeroed at the start is put
			// back. When nothing was changed, the same value is simply written again.
			if (DrawRailingWithBigOffset)
			{
				railing.get_Parameter((BuiltInParameter)(-1152300L)).Set(num);
				doc.Regenerate();
			}
		}

		public List<Curve> getTopPathNOTUSE(List<Curve> BaseFrame3d, BoundingBoxXYZ bbox, Curve crv)
		{
			List<Curve> result = default(List<Curve>);
			return result;
		}

		/// <summary>
		/// Returns the index of the non-horizontal, non-spline curve in BaseFrame3D whose highest
		/// closest point to vertLine1 is highest overall. Ties keep the current curve when its
		/// lower end sits below the candidate's. The search starts at the first curve that is
		/// neither horizontal nor a spline.
		/// </summary>
		public int returnIndexNOTUSE(Line vertLine1, List<Curve> BaseFrame3D)
		{
			int num = 0;
			int color = 5;
			double num2 = 0.0;
			int num3 = 0;
			int num4 = BaseFrame3D.Count - 1;
			for (int i = 0; i <= num4; i++)
			{
				if (!mGeometricG.NiC(BaseFrame3D[i]).IsHorizontal(0.001) && !mGeometricG.NiC(BaseFrame3D[i]).isHermiteSpline())
				{
					num3 = i;
					break;
				}
			}
			Curve curve = BaseFrame3D[num3];
			List<ClosestPointsPairBetweenTwoCurves> list = new List<ClosestPointsPairBetweenTwoCurves>();
			try
			{
				if (Conversions.ToBoolean(Operators.NotObject(mGeometricG.NiC(curve).IsCollinear(mGeometricG.NiC(vertLine1), 0.1))))
				{
					Curve arg = curve;
					Line arg2 = vertLine1;
					bool arg3 = true;
					bool arg4 = false;
					bool arg5 = false;
					IList<ClosestPointsPairBetweenTwoCurves> list2 = list;
					arg.ComputeClosestPoints(arg2, arg3, arg4, arg5, out list2);
					list = (List<ClosestPointsPairBetweenTwoCurves>)list2;
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				list = null;
				ProjectData.ClearProjectError();
			}
			// The starting height is the lower end of BaseFrame3D[0] when no closest points were
			// found, or when that curve touches vertLine1 in plan under XYCompare. Otherwise the
			// starting height stays 0.
			if (Information.IsNothing(list) || list.Count == 0)
			{
				num2 = Math.Min(BaseFrame3D[0].GetEndPoint(0).Z, BaseFrame3D[0].GetEndPoint(1).Z);
			}
			else if (mFunction.XYCompare(BaseFrame3D[0].GetEndPoint(0), vertLine1.Origin, color) || mFunction.XYCompare(BaseFrame3D[0].GetEndPoint(1), vertLine1.Origin, color))
			{
				num2 = Math.Min(BaseFrame3D[0].GetEndPoint(0).Z, BaseFrame3D[0].GetEndPoint(1).Z);
			}
			int num5 = num3;
			int num6 = BaseFrame3D.Count - 1;
			for (int j = num5; j <= num6; j++)
			{
				if (mGeometricG.NiC(BaseFrame3D[j]).IsHorizontal(0.001) || mGeometricG.NiC(BaseFrame3D[j]).isHermiteSpline())
				{
					continue;
				}
				bool flag = false;
				int value = Convert.ToInt32(doc.Application.VersionNumber);
				if (value < 2027)
				{
					flag = GeomUtils.IsCurvesOverlappedOrEqualOld(vertLine1, BaseFrame3D[j]);
				}
				else
				{
					flag = GeomUtils.IsCurvesOverlappedOrEqualNew(vertLine1, BaseFrame3D[j]);
				}
				List<ClosestPointsPairBetweenTwoCurves> list3 = new List<ClosestPointsPairBetweenTwoCurves>();
				// ComputeClosestPoints is skipped for a Line parallel or antiparallel to
				// vertLine1, which leaves list3 empty. Such curves are then judged only by the
				// overlap flag and the height of their higher endpoint.
				if (BaseFrame3D[j].GetType() != typeof(Line) || !(mFunction.XYZCompare(vertLine1.Direction.Normalize(), ((Line)BaseFrame3D[j]).Direction.Normalize()) || mFunction.XYZCompare(vertLine1.Direction.Normalize(), ((Line)BaseFrame3D[j]).Direction.Negate().Normalize())))
				{
					Curve arg6 = BaseFrame3D[j];
					Line arg7 = vertLine1;
					bool arg8 = true;
					bool arg9 = false;
					bool arg10 = false;
					IList<ClosestPointsPairBetweenTwoCurves> list2 = list3;
					arg6.ComputeClosestPoints(arg7, arg8, arg9, arg10, out list2);
					list3 = (List<ClosestPointsPairBetweenTwoCurves>)list2;
				}
				if (!Information.IsNothing(list3) && list3.Count != 0)
				{
					double num7 = list3[0].XYZPointOnFirstCurve.Z;
					int num8 = list3.Count - 1;
					// num3 is reused here as the loop counter for the maximum Z among the
					// closest-point pairs.
					num3 = 0;
					while (num3 <= num8)
					{
						num7 = Math.Max(num7, list3[num3].XYZPointOnFirstCurve.Z);
						num3++;
					}
					if (num2 == num7 && Math.Min(curve.GetEndPoint(0).Z, curve.GetEndPoint(1).Z) < Math.Min(BaseFrame3D[j].GetEndPoint(0).Z, BaseFrame3D[j].GetEndPoint(1).Z))
					{
						continue;
					}
					num2 = Math.Max(num7, num2);
					if (num7 == num2)
					{
						num = j;
						curve = BaseFrame3D[j];
					}
				}
				else
				{
					if (!flag)
					{
						continue;
					}
					double num9 = Math.Max(BaseFrame3D[j].GetEndPoint(0).Z, BaseFrame3D[j].GetEndPoint(1).Z);
					if (Math.Abs(num9 - num2) < 0.00001)
					{
						num2 = Math.Max(num9, num2);
						num9 = Math.Max(num9, num2);
					}
					if (num2 == num9 && Math.Min(curve.GetEndPoint(0).Z, curve.GetEndPoint(1).Z) < Math.Min(BaseFrame3D[j].GetEndPoint(0).Z, BaseFrame3D[j].GetEndPoint(1).Z))
					{
						continue;
					}
					num2 = Math.Max(num9, num2);
					if (num9 == num2)
					{
						num = j;
						curve = BaseFrame3D[j];
					}
				}
			}
			return num;
		}

		/// <summary>
		/// Trims the TopWall chain at the vertical line vert1 and replaces the caller's list
		/// through ref. With isstart the curves before the crossing are dropped; otherwise the
		/// curves after it are dropped. Start must be trimmed before end, as GetRailingGeometry
		/// does.
		/// </summary>
		public void cutTopWallForRailing(Document doc, ref List<Curve> TopWall, Line vert1, bool isstart)
		{
			bool flag = true;
			int num = TopWall.Count - 1;
			for (int num2 = 0; num2 <= num; num2++)
			{
				if (Information.IsNothing(TopWall[num2]))
				{
					continue;
				}
				// list holds the points GeomUtils returns for vert1 and this curve, using the
				// helper that matches the application version. A curve with no points is skipped.
				List<XYZ> list = new List<XYZ>();
				int value = Convert.ToInt32(doc.Application.VersionNumber);
				if (value < 2027)
				{
					list = GeomUtils.GetCurvesPointsOld(vert1, TopWall[num2]);
				}
				else
				{
					list = GeomUtils.GetCurvesPointsNew(vert1, TopWall[num2]);
				}
				if (!list.Any())
				{
					continue;
				}
				flag = true;
				if (isstart)
				{
					// A crossing within 0.1 of the curve's far end is left for the next curve, so
					// the start trim does not leave a sliver.
					if (TopWall[num2].GetEndPoint(1).DistanceTo(list[0]) < 0.1)
					{
						continue;
					}
					// When the crossing matches the curve's start under XYZCompare, the curve is
					// kept whole and only the curves before it are removed.
					if (mFunction.XYZCompare(list[0], TopWall[num2].GetEndPoint(0), 10))
					{
						if (num2 > 0)
						{
							TopWall.RemoveRange(0, num2);
						}
						return;
					}
					// Otherwise iCurve rebuilds the curve from the crossing to its end. The
					// earlier curves are removed, and the rebuilt piece takes index 0.
					Curve item = new iCurve(list[0], TopWall[num2].GetEndPoint(1), TopWall[num2]).C;
					if (num2 > 0)
					{
						TopWall.RemoveRange(0, num2);
					}
					TopWall[0] = item;
					TopWall = TopWall.Where((Curve x) => (x != null) ? true : false).ToList();
					return;
				}
				// On the end side, a crossing within 0.1 of the curve's start is left for the next
				// curve, mirroring the start case.
				if (TopWall[num2].GetEndPoint(0).DistanceTo(list[0]) < 0.1)
				{
					continue;
				}
				Curve item2 = new iCurve(TopWall[num2].GetEndPoint(0), list[0], TopWall[num2]).C;
				// When iCurve yields null but the crossing lies at this curve's end, the curves
				// after it are dropped and the curve itself is kept unchanged.
				if (item2 == null)
				{
					if (num2 < TopWall.Count && TopWall[num2].GetEndPoint(1).DistanceTo(list[0]) < 0.1)
					{
						if (TopWall.Count - 1 - num2 > 0)
						{
							TopWall.RemoveRange(num2 + 1, TopWall.Count - 1 - num2);
						}
						return;
					}
					else
					{
						continue;
					}
				}
				// Removes every curve after index num2, so the rebuilt piece, placed in the last
				// slot, ends at the crossing.
				if (TopWall.Count - 1 - num2 > 0)
				{
					TopWall.RemoveRange(num2 + 1, TopWall.Count - 1 - num2);
				}
				TopWall[TopWall.Count - 1] = item2;
				TopWall = TopWall.Where((Curve x) => (x != null) ? true : false).ToList();
				return;
			}
			// Reached when no curve gave a usable crossing. Each curve's CurveUp(0.0) copy is
			// projected to vert1's origin with Z0 applied, and the curve with the smallest
			// projection distance marks where to cut.
			if (flag)
			{
				double num3 = -1.0;
				double num4 = 0.0;
				int num5 = TopWall.Count - 1;
				for (int num6 = 0; num6 <= num5; num6++)
				{
					IntersectionResult intersectionResult = new iCurve(TopWall[num6]).CurveUp(0.0).Project(mFunction.Z0(vert1.Origin));
					if (!Information.IsNothing(intersectionResult) && (intersectionResult.Distance < num3 || num3 == -1.0))
					{
						num3 = intersectionResult.Distance;
						num4 = num6;
					}
				}
				// num4 is a double index that is rounded back to an int. For example, num4 = 2
				// with isstart removes indices 0 and 1. On the end side it removes everything
				// after index 2.
				if (isstart)
				{
					if (num4 > 0.0)
					{
						TopWall.RemoveRange(0, (int)Math.Round(num4));
					}
				}
				else
				{
					checked
					{
						if (TopWall.Count - 1 - num4 > 0.0)
						{
							TopWall.RemoveRange((int)Math.Round(num4 + 1.0), (int)Math.Round(TopWall.Count - 1 - num4));
						}
					}
				}
			}
			if (TopWall.Count > 0)
			{
				TopWall = TopWall.Where((Curve x) => (x != null) ? true : false).ToList();
			}
		}

		/// <summary>
		/// Returns the point on TopWall whose Z0-flattened position is nearest to p, skipping
		/// curves that IsVertical flags. It stays null if no curve gives a projection.
		/// </summary>
		public XYZ ProjectPoint(List<Curve> TopWall, XYZ p)
		{
			double num = -1.0;
			XYZ xYZ = default(XYZ);
			int num2 = TopWall.Count - 1;
			for (int i = 0; i <= num2; i++)
			{
				if (!mGeometricG.NiC(TopWall[i]).IsVertical(5))
				{
					IntersectionResult intersectionResult = mFunction.CurveUp(TopWall[i], 0.0, "ProjectPoint").Project(mFunction.ZUp(p));
					if (!Information.IsNothing(intersectionResult) && (num == -1.0 || num > mFunction.Z0(p).DistanceTo(mFunction.Z0(intersectionResult.XYZPoint))))
					{
						num = mFunction.Z0(p).DistanceTo(mFunction.Z0(intersectionResult.XYZPoint));
						xYZ = intersectionResult.XYZPoint;
						// When the flattened projection lands on p in plan, an unbound vertical
						// line through it is intersected with the curve. This gives the curve's
						// true 3D point at that plan position, which is returned at once.
						if (mFunction.XYCompare(p, xYZ, 0))
						{
							Line line = Line.CreateUnbound(xYZ, new XYZ(0.0, 0.0, 1.0));
							List<XYZ> curvesPoints = new List<XYZ>();
							int value = Convert.ToInt32(doc.Application.VersionNumber);
							if (value < 2027)
							{
								curvesPoints = GeomUtils.GetCurvesPointsOld(TopWall[i], line);
							}
							else
							{
								curvesPoints = GeomUtils.GetCurvesPointsNew(TopWall[i], line);
							}
							if (curvesPoints.Any())
							{
								xYZ = curvesPoints[0];
								return xYZ;
							}
						}
						// Otherwise the flattened point is projected back onto the original curve,
						// which puts it back on the curve's real height.
						IntersectionResult intersectionResult2 = TopWall[i].Project(xYZ);
						xYZ = intersectionResult2.XYZPoint;
					}
				}
			}
			return xYZ;
		}

		/// <summary>
		/// True when both endpoints of crv2 project to a single point on crv, and the four
		/// cross-projected points sort and collapse to exactly two distinct points under
		/// XYZComparer.
		/// </summary>
		public bool isChain(Curve crv, Curve crv2)
		{
			bool flag = false;
			List<XYZ> source = new List<XYZ>();
			IntersectionResult intersectionResult = crv.Project(crv2.GetEndPoint(0));
			source.Add(intersectionResult.XYZPoint);
			IntersectionResult intersectionResult2 = crv.Project(crv2.GetEndPoint(1));
			source.Add(intersectionResult2.XYZPoint);
			source = source.Distinct(new XYZComparer()).ToList();
			if (source.Count == 1)
			{
				flag = true;
			}
			IntersectionResult intersectionResult3 = crv2.Project(crv.GetEndPoint(0));
			source.Add(intersectionResult3.XYZPoint);
			IntersectionResult intersectionResult4 = crv2.Project(crv.GetEndPoint(1));
			source.Add(intersectionResult4.XYZPoint);
			source = source.OrderBy((XYZ f) => f.X).ThenBy((XYZ f) => f.Y).ThenBy((XYZ f) => f.Z).Distinct(new XYZComparer())
				.ToList();
			if (source.Count == 2 && flag)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Cuts each TopWall curve down to the stretch that faces CorrectCurveReference. Curves
		/// left with no such stretch, or that would grow longer, are removed. The loop runs
		/// backwards so that removals do not disturb the indices still to visit.
		/// </summary>
		public List<Curve> CutOut(List<Curve> TopWall, Curve CorrectCurveReference)
		{
			for (int num = TopWall.Count - 1; num >= 0; num += -1)
			{
				Curve curve = TopWall[num];
				// The reference is tessellated again for each wall curve, because the loop below
				// removes sample points from the list.
				List<XYZ> list = mGeometricG.NiC(CorrectCurveReference).MagicTessellate(0.164042);
				for (int num2 = list.Count - 1; num2 >= 0; num2 += -1)
				{
					XYZ p = TopWall[num].Project(list[num2]).XYZPoint;
					XYZ xYZ = CorrectCurveReference.Project(p).XYZPoint;
					// A sample is kept only if projecting it onto the wall curve and back onto the
					// reference returns to it under XYCompare with argument 2. In other words, the
					// two curves face each other at that sample.
					if (!mFunction.XYCompare(xYZ, list[num2], 2))
					{
						list.RemoveAt(num2);
					}
				}
				// Fewer than two surviving samples cannot define a segment, so the curve is
				// dropped.
				if (list.Count < 2)
				{
					TopWall.RemoveAt(num);
					continue;
				}
				try
				{
					TopWall[num] = new iCurve(list[0], list[list.Count - 1], TopWall[num]).C;
					// Lengths are compared after rounding to 8 decimals. A rebuilt curve longer
					// than the original is discarded, as is any curve for which iCurve throws.
					if (Math.Round(curve.Length, 8) < Math.Round(TopWall[num].Length, 8))
					{
						TopWall.RemoveAt(num);
					}
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					TopWall.RemoveAt(num);
					ProjectData.ClearProjectError();
				}
			}
			return TopWall;
		}

		/// <summary>
		/// Takes a top path, finds the railing path's start and end on it, and trims the path
		/// there. It then splits the path and returns one closed outline per piece. It returns null
		/// when the path is empty or the two ends coincide or lie closer than 0.1.
		/// </summary>
		public List<List<Curve>> GetRailingGeometry(List<Curve> BaseFrame3d, Curve crv, Wall WW, Curve CorrectCurveReference)
		{
			Railing railing = (Railing)doc.GetElement(id);
			List<Curve> list = (List<Curve>)railing.GetPath();
			List<Curve> list2;
			Wall wall = doc.GetElement(railing.HostId) as Wall;
			// For a hosted railing, TopPathGetter works from the host wall's bounding box and crv
			// when the host is WW. Otherwise it uses WW's bounding box and WW's own curve.
			if (railing.HostId != ElementId.InvalidElementId)
			{
				list2 = ((wall == null || !(((Element)WW).Id == ((Element)wall).Id)) ? TopPathGetter.Run(doc, BaseFrame3d, ((Element)WW).get_BoundingBox(doc.ActiveView), new iCurve((Element)WW).C) : TopPathGetter.Run(doc, BaseFrame3d, ((Element)wall).get_BoundingBox(doc.ActiveView), crv));
			}
			else
			{
				// For an unhosted railing, the path is taken through CurveUp(0.0) and lifted by
				// its level's ProjectElevation. It is then shifted onto the face via
				// MoveTopWallToFace and cut to the reference with CutOut.
				double num = ((Level)doc.GetElement(((Element)railing).LevelId)).ProjectElevation;
				list2 = (from f in railing.GetPath()
					select mFunction.CurveUp(f, 0.0, "RailLinQ").CreateTransformed(Transform.CreateTranslation(num * XYZ.BasisZ))).ToList();
				list2 = MoveTopWallToFace(list2, WW, CorrectCurveReference);
				list2 = CutOut(list2, CorrectCurveReference);
			}
			if (list2.Count == 0)
			{
				return null;
			}
			// Both end markers take the lower Z of the path's first start point and last end point
			// before they are projected onto the top path.
			double num2 = Math.Min(list[0].GetEndPoint(0).Z, list[list.Count - 1].GetEndPoint(1).Z);
			XYZ xYZ = new XYZ(list[0].GetEndPoint(0).X, list[0].GetEndPoint(0).Y, num2);
			XYZ xYZ2 = new XYZ(list[list.Count - 1].GetEndPoint(1).X, list[list.Count - 1].GetEndPoint(1).Y, num2);
			xYZ = ProjectPoint(list2, xYZ);
			// The end marker keeps the raw path endpoint unless its projection lies more than 0.33
			// away in plan. For example, an endpoint 0.5 from its projection switches to the
			// projected point.
			xYZ2 = ((!(mFunction.Z0(list[list.Count - 1].GetEndPoint(1)).DistanceTo(mFunction.Z0(ProjectPoint(list2, xYZ2))) > 0.33)) ? list[list.Count - 1].GetEndPoint(1) : ProjectPoint(list2, xYZ2));
			if (mFunction.XYCompare(xYZ, xYZ2, 10))
			{
				return null;
			}
			if (xYZ.DistanceTo(xYZ2) < 0.1)
			{
				return null;
			}
			// The first top-path curve with more than 0.01 of plan extent sets the reference
			// direction, so vertical pieces never decide the order of the two markers.
			double num3 = 0.01;
			Curve curve = list2[0];
			int num4 = list2.Count - 1;
			for (int i = 0; i <= num4; i++)
			{
				if (mFunction.Z0(list2[i].GetEndPoint(0)).DistanceTo(mFunction.Z0(list2[i].GetEndPoint(1))) > num3)
				{
					curve = mFunction.CurveUp(list2[i]);
					break;
				}
			}
			// When the railing path runs against the top path, the markers are swapped so the
			// start trim keeps the part after the first marker along the top path.
			if (IsRev(list[0], curve))
			{
				XYZ xYZ3 = xYZ;
				xYZ = xYZ2;
				xYZ2 = xYZ3;
			}
			Line vert = Line.CreateUnbound(xYZ, XYZ.BasisZ);
			Line vert2 = Line.CreateUnbound(xYZ2, XYZ.BasisZ);
			cutTopWallForRailing(doc, ref list2, vert, true);
			cutTopWallForRailing(doc, ref list2, vert2, false);
			// railingProjection and parseTopWall return object and are cast back to the list types
			// they fill.
			list2 = (List<Curve>)railingProjection(list2);
			List<List<Curve>> list3 = (List<List<Curve>>)parseTopWall(list2);
			List<List<Curve>> list4 = new List<List<Curve>>();
			foreach (List<Curve> item in list3)
			{
				list4.Add(GetRailingCurves(item, railing));
			}
			return list4;
		}

		/// <summary>
		/// Two arcs count as reversed when their normals differ under XYZCompare, for example +Z
		/// against -Z. Any other pair is decided by iCurve.IsReversed.
		/// </summary>
		public bool IsRev(Curve c1, Curve c2)
		{
			if (c1 is Arc && c2 is Arc)
			{
				Arc arc = (Arc)c1;
				Arc arc2 = (Arc)c2;
				if (mFunction.XYZCompare(arc.Normal, arc2.Normal))
				{
					return false;
				}
				return true;
			}
			return mGeometricG.NiC(c1).IsReversed(c2);
		}

		/// <summary>
		/// Moves every curve horizontally by the offset found on the first curve that faces crv. If
		/// none does, pProject stays null and topWall is returned unchanged.
		/// </summary>
		private List<Curve> MoveTopWallToFace(List<Curve> topWall, Wall wal, Curve crv)
		{
			XYZ pProject = default(XYZ);
			int num = topWall.Count - 1;
			// The loop body is empty: the condition stops at the first curve for which
			// isPointInWall succeeds and fills pProject.
			for (int i = 0; i <= num && !isPointInWall(topWall[i], crv, ref pProject, i); i++)
			{
			}
			if (!Information.IsNothing(pProject))
			{
				topWall = topWall.Select((Curve f) => f.CreateTransformed(Transform.CreateTranslation(pProject))).ToList();
			}
			return topWall;
		}

		/// <summary>
		/// Tessellates topWalli and takes each sample to crv and back. At the first sample that
		/// returns to itself under XYCompare, it stores the flattened vector from the sample to its
		/// point on crv.
		/// </summary>
		private static bool isPointInWall(Curve topWalli, Curve crv, ref XYZ pProject, int i)
		{
			List<XYZ> list = mGeometricG.NiC(topWalli).MagicTessellate(0.164042);
			int num = list.Count - 1;
			for (int j = 0; j <= num; j++)
			{
				XYZ p = crv.Project(list[j]).XYZPoint;
				XYZ xYZ = topWalli.Project(p).XYZPoint;
				if (mFunction.XYCompare(xYZ, list[j]))
				{
					pProject = mFunction.Z0(p - list[j]);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Cleans up the path in two passes and returns the same list. The first pass merges short
		/// flat pieces into a neighbour. The second pass replaces the lower neighbour of each
		/// interior vertical step with pieces laid onto the higher neighbour. An exception ends the
		/// passes and leaves the list as modified so far.
		/// </summary>
		public object railingProjection(List<Curve> TopWall)
		{
			int num = 0;
			try
			{
				while (num < TopWall.Count - 1)
				{
					// A piece counts as short and flat when its plan extent is below 0.1 and its
					// height change is at most 0.1. The next curve is preferred for the merge when
					// it is flat or has plan extent of at least 0.1; otherwise the previous curve
					// is used under the same test.
					if (mFunction.Z0(TopWall[num].GetEndPoint(0)).DistanceTo(mFunction.Z0(TopWall[num].GetEndPoint(1))) < 0.1 && Math.Abs(TopWall[num].GetEndPoint(1).Z - TopWall[num].GetEndPoint(0).Z) <= 0.1)
					{
						if (num != TopWall.Count - 1 && (Math.Abs(TopWall[num + 1].GetEndPoint(1).Z - TopWall[num + 1].GetEndPoint(0).Z) <= 0.1 || mFunction.Z0(TopWall[num + 1].GetEndPoint(0)).DistanceTo(mFunction.Z0(TopWall[num + 1].GetEndPoint(1))) >= 0.1))
						{
							CurveExtensions.MergeTwoCurves(TopWall, num, TopWall[num], TopWall[num + 1]);
							// After a merge the index steps back one, but not below 0, so the
							// merged curve is checked again against its new neighbour.
							num = Conversions.ToInteger(Interaction.IIf(num == 0, 0, num - 1));
						}
						else if (num != 0 && (Math.Abs(TopWall[num - 1].GetEndPoint(1).Z - TopWall[num - 1].GetEndPoint(0).Z) <= 0.1 || mFunction.Z0(TopWall[num - 1].GetEndPoint(0)).DistanceTo(mFunction.Z0(TopWall[num - 1].GetEndPoint(1))) >= 0.1))
						{
							CurveExtensions.MergeTwoCurves(TopWall, num - 1, TopWall[num - 1], TopWall[num]);
							num = Conversions.ToInteger(Interaction.IIf(num == 0, 0, num - 1));
						}
						else
						{
							num++;
						}
						continue;
					}
					num++;
				}
				num = 0;
				while (num < TopWall.Count - 1)
				{
					// Only interior pieces are steps: plan extent below 0.1 and rise above 0.1.
					// The first and last curves are never treated this way.
					if (num != 0 && num != TopWall.Count - 1 && mFunction.Z0(TopWall[num].GetEndPoint(0)).DistanceTo(mFunction.Z0(TopWall[num].GetEndPoint(1))) < 0.1 && Math.Abs(TopWall[num].GetEndPoint(1).Z - TopWall[num].GetEndPoint(0).Z) > 0.1)
					{
						// If the curve before the step ends higher than the curve after it starts,
						// the following curve is laid onto the preceding one, and the reverse
						// otherwise. This happens only when the curve to replace is cyclic or is a
						// Line that is level within 0.1.
						if (TopWall[num - 1].GetEndPoint(1).Z > TopWall[num + 1].GetEndPoint(0).Z)
						{
							if (TopWall[num + 1].IsCyclic || (TopWall[num + 1].GetType() == typeof(Line) && Math.Abs(TopWall[num + 1].GetEndPoint(0).Z - TopWall[num + 1].GetEndPoint(1).Z) < 0.1))
							{
								List<Curve> item = projectionOneCurveToAnother(TopWall[num + 1], TopWall[num - 1]);
								TopWall.RemoveAt(num + 1);
								TopWall.InsertRange(num + 1, item);
								// The index jumps past the inserted pieces so that they are not
								// reprocessed as steps.
								num = num + item.Count + 1;
								continue;
							}
						}
						else if (TopWall[num - 1].IsCyclic || (TopWall[num - 1].GetType() == typeof(Line) && Math.Abs(TopWall[num - 1].GetEndPoint(0).Z - TopWall[num - 1].GetEndPoint(1).Z) < 0.1))
						{
							List<Curve> item2 = projectionOneCurveToAnother(TopWall[num - 1], TopWall[num + 1]);
							TopWall.RemoveAt(num - 1);
							TopWall.InsertRange(num - 1, item2);
							num = num + item2.Count + 1;
							continue;
						}
					}
					num++;
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
			return TopWall;
		}

		/// <summary>
		/// Replaces curveNeedsProjection with pieces lying on curveForProjection or on straight
		/// extensions beyond its ends. These are an extension line before the start, the middle
		/// part on the curve itself, and an extension line after the end, in that order. A
		/// HermiteSpline target returns its trimmed spline alone.
		/// </summary>
		public List<Curve> projectionOneCurveToAnother(Curve curveNeedsProjection, Curve curveForProjection)
		{
			List<Curve> list = new List<Curve>();
			IntersectionResult intersectionResult = curveForProjection.Project(curveNeedsProjection.GetEndPoint(0));
			IntersectionResult intersectionResult2 = curveForProjection.Project(curveNeedsProjection.GetEndPoint(1));
			Curve curve = null;
			// When both endpoints project to the same plan point, no middle piece is made and only
			// extension lines can result.
			if (!mFunction.XYCompare(intersectionResult.XYZPoint, intersectionResult2.XYZPoint))
			{
				if (curveForProjection.IsCyclic)
				{
					curve = mFunction.CreateCrvBy2Points(doc, intersectionResult.XYZPoint, intersectionResult2.XYZPoint, curveForProjection);
				}
				else
				{
					IntersectionResult intersectionResult3 = curveForProjection.Project(intersectionResult.XYZPoint);
					IntersectionResult intersectionResult4 = curveForProjection.Project(intersectionResult2.XYZPoint);
					if (curveForProjection is Line)
					{
						// For a Line, projecting again leaves the points on the line. Equal points
						// reuse the whole line; otherwise a bound line between them is built.
						if (mFunction.XYZCompare(intersectionResult3.XYZPoint, intersectionResult4.XYZPoint))
						{
							curve = curveForProjection;
						}
						else
						{
							curve = Line.CreateBound(intersectionResult3.XYZPoint, intersectionResult4.XYZPoint);
						}
					}
					if (curveForProjection is HermiteSpline)
					{
						curve = CreateHermitSplineBy2Points(intersectionResult.XYZPoint, intersectionResult2.XYZPoint, curveForProjection);
						list.Add(curve);
						return list;
					}
				}
			}
			// Each extension follows the chord from start to end, is one curve length long, and
			// stays at its endpoint's height. For example, a line from (0,0,3) to (4,0,3) gets
			// extensions from (-4,0,3) to the start and from the end to (8,0,3).
			XYZ xYZ = (curveForProjection.GetEndPoint(1) - curveForProjection.GetEndPoint(0)).Normalize();
			XYZ xYZ2 = curveForProjection.GetEndPoint(1) + xYZ * curveForProjection.Length;
			XYZ xYZ3 = curveForProjection.GetEndPoint(0) - xYZ * curveForProjection.Length;
			Line line = Line.CreateBound(curveForProjection.GetEndPoint(1), new XYZ(xYZ2.X, xYZ2.Y, curveForProjection.GetEndPoint(1).Z));
			Line line2 = Line.CreateBound(new XYZ(xYZ3.X, xYZ3.Y, curveForProjection.GetEndPoint(0).Z), curveForProjection.GetEndPoint(0));
			IntersectionResult intersectionResult5 = line2.Project(curveNeedsProjection.GetEndPoint(0));
			IntersectionResult intersectionResult6 = line2.Project(curveNeedsProjection.GetEndPoint(1));
			// An extension piece is added only when the two endpoints project to different plan
			// points on it.
			if (!mFunction.XYCompare(intersectionResult5.XYZPoint, intersectionResult6.XYZPoint))
			{
				Line item = Line.CreateBound(intersectionResult5.XYZPoint, intersectionResult6.XYZPoint);
				list.Add(item);
			}
			if (!Information.IsNothing(curve))
			{
				list.Add(curve);
			}
			IntersectionResult intersectionResult7 = line.Project(curveNeedsProjection.GetEndPoint(1));
			IntersectionResult intersectionResult8 = line.Project(curveNeedsProjection.GetEndPoint(0));
			if (!mFunction.XYCompare(intersectionResult7.XYZPoint, intersectionResult8.XYZPoint))
			{
				Line item2 = Line.CreateBound(intersectionResult7.XYZPoint, intersectionResult8.XYZPoint);
				list.Add(item2);
			}
			return list;
		}

		/// <summary>
		/// Trims the spline at each point's Z0-flattened projection in turn using
		/// projectPointToHermitSpline. The result is reversed when xYZPoint1 equals its last
		/// control point.
		/// </summary>
		private Curve CreateHermitSplineBy2Points(XYZ xYZPoint1, XYZ xYZPoint2, Curve curveForProjection)
		{
			HermiteSpline hermiteSpline = (HermiteSpline)curveForProjection;
			IntersectionResult intersectionResult = curveForProjection.Project(mFunction.Z0(xYZPoint1));
			XYZ xYZPoint3 = intersectionResult.XYZPoint;
			hermiteSpline = projectPointToHermitSpline(hermiteSpline, xYZPoint3);
			IntersectionResult intersectionResult2 = curveForProjection.Project(mFunction.Z0(xYZPoint2));
			XYZ xYZPoint4 = intersectionResult2.XYZPoint;
			hermiteSpline = projectPointToHermitSpline(hermiteSpline, xYZPoint4);
			if (mFunction.XYZCompare(xYZPoint1, hermiteSpline.ControlPoints[hermiteSpline.ControlPoints.Count - 1]))
			{
				hermiteSpline = (HermiteSpline)hermiteSpline.CreateReversed();
			}
			return hermiteSpline;
		}

		/// <summary>
		/// Truncates hm at p and always builds a new spline. If a control point after the first
		/// matches p under XYCompare, the points up to it are kept. Otherwise the nearest control
		/// point is found: p replaces it when it is the last point or p lies closer to its
		/// predecessor, and is appended after it in the other case.
		/// </summary>
		public HermiteSpline projectPointToHermitSpline(HermiteSpline hm, XYZ p)
		{
			List<XYZ> list = (List<XYZ>)hm.ControlPoints;
			int num = -1;
			// The running best distance starts at the spline length, and each closer candidate
			// replaces it.
			double num2 = hm.Length;
			int num3 = list.Count - 1;
			for (int i = 1; i <= num3; i++)
			{
				if (mFunction.XYCompare(list[i], p, 3))
				{
					XYZ[] array = new XYZ[checked(i + 1)];
					list.CopyTo(0, array, 0, checked(i + 1));
					HermiteSpline result = HermiteSpline.Create(array.ToList(), false);
					return result;
				}
				double num4 = mFunction.ZUp(list[i]).DistanceTo(p);
				if (num4 < num2)
				{
					num2 = num4;
					num = i;
				}
			}
			// For example, with nearest index 1, where p is closer to point 2 than to point 0, the
			// result is points 0 and 1 followed by p.
			if (num == 0 || num == checked(list.Count - 1) || p.DistanceTo(list[num - 1]) < p.DistanceTo(list[num + 1]))
			{
				XYZ[] array2 = new XYZ[checked(num + 1)];
				list.CopyTo(0, array2, 0, num);
				array2[num] = p;
				HermiteSpline result = HermiteSpline.Create(array2.ToList(), false);
				return result;
			}
			XYZ[] array3 = new XYZ[checked(num + 1 + 1)];
			list.CopyTo(0, array3, 0, checked(num + 1));
			array3[num + 1] = p;
			HermiteSpline result2 = HermiteSpline.Create(array3.ToList(), false);
			return result2;
		}

		/// <summary>
		/// Splits TopWall at pieces with less than 0.01 of plan extent and drops those pieces. Each
		/// run before a split is merged by MergeCurves into its own list. For example, [A, B, V, C]
		/// with V vertical gives [[A, B], [C]]. Null entries are removed, and null input returns
		/// null.
		/// </summary>
		public object parseTopWall(List<Curve> TopWall)
		{
			double num = 0.01;
			List<List<Curve>> list = new List<List<Curve>>();
			int num2 = 0;
			checked
			{
				if (Information.IsNothing(TopWall))
				{
					return null;
				}
				while (TopWall.Count - 1 >= num2)
				{
					if (Information.IsNothing(TopWall[num2]))
					{
						TopWall.RemoveAt(num2);
					}
					else if (mFunction.Z0(TopWall[num2].GetEndPoint(0)).DistanceTo(mFunction.Z0(TopWall[num2].GetEndPoint(1))) < num)
					{
						List<Curve> list2 = new List<Curve>();
						int num3 = num2 - 1;
						for (int i = 0; i <= num3; i++)
						{
							list2.Add(TopWall[i]);
						}
						// Removing the run together with the splitting piece and restarting at 0
						// leaves TopWall holding only what is still unparsed.
						TopWall.RemoveRange(0, num2 + 1);
						num2 = 0;
						if (list2.Count > 0)
						{
							CurveExtensions.MergeCurves(list2);
							list.Add(list2);
						}
					}
					else
					{
						num2++;
					}
				}
				if (TopWall.Count > 0)
				{
					List<Curve> list3 = new List<Curve>();
					list3.AddRange(TopWall);
					CurveExtensions.MergeCurves(list3);
					list.Add(list3);
				}
				return list;
			}
		}

		/// <summary>
		/// Turns one path piece into a closed outline. The piece is first lifted by a railing
		/// parameter, unless the railing is hosted and the piece contains an arc. A copy raised by
		/// the band height is then added in reverse, and two connecting lines close the loop.
		/// TopWall's curves are replaced in place.
		/// </summary>
		public List<Curve> GetRailingCurves(List<Curve> TopWall, Element railElement)
		{
			Railing railing = (Railing)railElement;
			bool flag = true;
			checked
			{
				int num = TopWall.Count - 1;
				for (int i = 0; i <= num; i++)
				{
					if (mGeometricG.NiC(TopWall[i]).isArc() && railing.HostId != ElementId.InvalidElementId)
					{
						flag = false;
						break;
					}
				}
				if (flag)
				{
					Transform transform = Transform.CreateTranslation(new XYZ(0.0, 0.0, railElement.get_Parameter((BuiltInParameter)(-1008621L)).AsDouble()));
					int num2 = TopWall.Count - 1;
					for (int j = 0; j <= num2; j++)
					{
						if (TopWall[j] != null)
						{
							TopWall[j] = TopWall[j].CreateTransformed(transform);
						}
					}
				}
				List<Curve> list = new List<Curve>();
				RailingType railingType = (RailingType)doc.GetElement(railElement.GetTypeId());
				double num3;
				// An integer type parameter chooses which double type parameter gives the band
				// height. A zero from the second one falls back to 0.1.
				if (railingType.get_Parameter((BuiltInParameter)(-1150380L)).AsInteger() != 0)
				{
					num3 = railingType.get_Parameter((BuiltInParameter)(-1150328L)).AsDouble();
				}
				else
				{
					num3 = railingType.get_Parameter((BuiltInParameter)(-1008602L)).AsDouble();
					if (num3 == 0.0)
					{
						num3 = 0.1;
					}
				}
				Transform transform2 = Transform.CreateTranslation(new XYZ(0.0, 0.0, num3));
				int num4 = TopWall.Count - 1;
				// Walking backwards and reversing each raised copy makes list run from the path's
				// end back to its start.
				for (int num5 = num4; num5 >= 0; num5 += -1)
				{
					if (TopWall[num5] != null)
					{
						Curve curve = TopWall[num5].Clone();
						curve = curve.CreateTransformed(transform2);
						curve = curve.CreateReversed();
						list.Add(curve);
					}
				}
				if (Information.IsNothing(TopWall[0]))
				{
					return null;
				}
				DelNearestPoints(ref list);
				DelNearestPoints(ref TopWall);
				// For example, a single piece from (0,0,0) to (5,0,0) with height 3 gives the loop
				// (0,0,0), (5,0,0), (5,0,3), (0,0,3), and back to (0,0,0).
				Line item = Line.CreateBound(list[list.Count - 1].GetEndPoint(1), TopWall[0].GetEndPoint(0));
				Line line = Line.CreateBound(TopWall[TopWall.Count - 1].GetEndPoint(1), list[0].GetEndPoint(0));
				List<Curve> list3 = new List<Curve>();
				list3.AddRange(TopWall);
				list3.Add(line);
				list3.AddRange(list);
				list3.Add(item);
				return list3.ToList();
			}
		}

		/// <summary>
		/// Removes consecutive control points that match under XYZCompare from each HermiteSpline,
		/// working backwards. A spline left with two or fewer points becomes a Line between the
		/// first two. Other curve types are left untouched.
		/// </summary>
		public void DelNearestPoints(ref List<Curve> TopPath)
		{
			int num = TopPath.Count - 1;
			int num2 = 0;
			while (num >= num2)
			{
				if (TopPath[num2].GetType() == typeof(HermiteSpline))
				{
					HermiteSpline hermiteSpline = (HermiteSpline)TopPath[num2];
					List<XYZ> list = (List<XYZ>)hermiteSpline.ControlPoints;
					int num3 = list.Count - 2;
					for (int num4 = num3; num4 >= 0; num4 += -1)
					{
						if (mFunction.XYZCompare(list[num4], list[num4 + 1], 5))
						{
							list.RemoveAt(num4 + 1);
						}
					}
					TopPath[num2] = ((list.Count <= 2) ? Line.CreateBound(list[0], list[1]) : HermiteSpline.Create(list, false));
				}
				num2 = checked(num2 + 1);
			}
		}

		/// <summary>
		/// Snaps vertical lines and concentric arcs in glist onto CrvZ0 when CrvZ0 is cyclic, and
		/// does nothing otherwise. It always returns null, and the changes are made in glist.
		/// </summary>
		public object ProjectionToWLC(ref List<Curve> glist)
		{
			object result = default(object);
			if (!CrvZ0.IsCyclic)
			{
				return result;
			}
			Arc arc = (Arc)CrvZ0;
			int num = glist.Count - 1;
			for (int i = 0; i <= num; i++)
			{
				if (glist[i].GetType() == typeof(HermiteSpline))
				{
					continue;
				}
				if (!glist[i].IsCyclic)
				{
					if (!mFunction.XYCompare(glist[i].GetEndPoint(0), glist[i].GetEndPoint(1)))
					{
						continue;
					}
					XYZ xYZ = mFunction.Z0(glist[i].GetEndPoint(0));
					// The target point is reflected through itself away from the centre to double
					// the radial vector. For example, centre (0,0,0) and point (3,4,0) give
					// (6,8,0), so the segment from the centre crosses any arc up to that radius.
					XYZ xYZ2 = xYZ - arc.Center;
					XYZ xYZ3 = xYZ + xYZ2;
					Line line = Line.CreateBound(arc.Center, xYZ3);
					List<XYZ> intersection = mFunction.GetIntersection(doc, line, CrvZ0);
					if (!intersection.Any())
					{
						// With no crossing, the vertical line moves to the arc endpoint nearer in
						// plan and keeps its own bottom and top heights.
						glist[i] = ((!(xYZ.DistanceTo(((Curve)arc).GetEndPoint(0)) < xYZ.DistanceTo(((Curve)arc).GetEndPoint(1)))) ? ((Curve)Line.CreateBound(new XYZ(((Curve)arc).GetEndPoint(1).X, ((Curve)arc).GetEndPoint(1).Y, glist[i].GetEndPoint(0).Z), new XYZ(((Curve)arc).GetEndPoint(1).X, ((Curve)arc).GetEndPoint(1).Y, glist[i].GetEndPoint(1).Z))) : ((Curve)Line.CreateBound(new XYZ(((Curve)arc).GetEndPoint(0).X, ((Curve)arc).GetEndPoint(0).Y, glist[i].GetEndPoint(0).Z), new XYZ(((Curve)arc).GetEndPoint(0).X, ((Curve)arc).GetEndPoint(0).Y, glist[i].GetEndPoint(1).Z))));
					}
					else if (intersection.Any())
					{
						glist[i] = Line.CreateBound(new XYZ(intersection[0].X, intersection[0].Y, glist[i].GetEndPoint(0).Z), new XYZ(intersection[0].X, intersection[0].Y, glist[i].GetEndPoint(1).Z));
					}
					continue;
				}
				Curve curve = mFunction.CurveUp(glist[i], 0.0, "Projection");
				Arc arc2 = (Arc)curve;
				if (!mFunction.XYCompare(arc.Center, arc2.Center, 3))
				{
					continue;
				}
				// Arcs whose centres match under XYCompare and whose radii differ by at least 0.05
				// are candidates. Each sign of the difference is tried in turn, and glist[i] is
				// offset whenever the matching offset copy of arc2 meets CrvZ0 within 0.05.
				double num2 = arc.Radius - arc2.Radius;
				if (!(Math.Abs(num2) >= 0.05))
				{
					continue;
				}
				Arc arc3 = (Arc)((Curve)arc2).CreateOffset(num2, new XYZ(0.0, 0.0, 1.0));
				List<XYZ> list2 = null;
				if (mFunction.IsIntersectionWithCircle(doc, arc3, CrvZ0, 0.05, ref list2))
				{
					glist[i] = glist[i].CreateOffset(num2, new XYZ(0.0, 0.0, 1.0));
				}
				arc3 = (Arc)((Curve)arc2).CreateOffset(-num2, new XYZ(0.0, 0.0, 1.0));
				list2 = null;
				if (mFunction.IsIntersectionWithCircle(doc, arc3, CrvZ0, 0.05, ref list2))
				{
					glist[i] = glist[i].CreateOffset(-num2, new XYZ(0.0, 0.0, 1.0));
				}
			}
			return result;
		}

		/// <summary>
		/// True as soon as one CurveUp copy of a path curve relates to CrvZ0 by any of these tests:
		/// IsOverlap within 0.05; both endpoints of one curve within halfWeightOfWall of the other;
		/// a GeomUtils overlap in either order; or a closest-point distance within
		/// halfWeightOfWall. An exception moves on to the next curve, and an empty path gives
		/// false.
		/// </summary>
		public bool hasRailing(List<Curve> railPath, double halfWeightOfWall)
		{
			double num = halfWeightOfWall;
			bool result = false;
			checked
			{
				int num2 = railPath.Count - 1;
				int num3 = 0;
				while (num3 <= num2)
				{
					try
					{
						Curve curve = mFunction.CurveUp(railPath[num3], 0.0, "hasRailing");
						iCurve iCurve = mGeometricG.NiC(curve);
						iCurve iCurve2 = mGeometricG.NiC(CrvZ0);
						if (iCurve.IsOverlap(iCurve2, 0.05))
						{
							result = true;
							break;
						}
						if (CrvZ0.Distance(curve.GetEndPoint(0)) <= num && CrvZ0.Distance(curve.GetEndPoint(1)) <= num)
						{
							result = true;
							break;
						}
						if (curve.Distance(CrvZ0.GetEndPoint(0)) <= num && curve.Distance(CrvZ0.GetEndPoint(1)) <= num)
						{
							result = true;
							break;
						}
						bool flag = false;
						int value = Convert.ToInt32(doc.Application.VersionNumber);
						if (value < 2027)
						{
							flag = GeomUtils.IsCurvesOverlappedOrEqualOld(CrvZ0, curve);
						}
						else
						{
							flag = GeomUtils.IsCurvesOverlappedOrEqualNew(CrvZ0, curve);
						}
						if (flag)
						{
							result = true;
							break;
						}
						bool flag2 = false;
						int value2 = Convert.ToInt32(doc.Application.VersionNumber);
						if (value2 < 2027)
						{
							flag2 = GeomUtils.IsCurvesOverlappedOrEqualOld(curve, CrvZ0);
						}
						else
						{
							flag2 = GeomUtils.IsCurvesOverlappedOrEqualNew(curve, CrvZ0);
						}
						if (flag2)
						{
							result = true;
							break;
						}
						List<ClosestPointsPairBetweenTwoCurves> list = new List<ClosestPointsPairBetweenTwoCurves>();
						Curve arg = curve;
						Curve arg2 = CrvZ0;
						bool arg3 = true;
						bool arg4 = true;
						bool arg5 = false;
						IList<ClosestPointsPairBetweenTwoCurves> list2 = list;
						arg.ComputeClosestPoints(arg2, arg3, arg4, arg5, out list2);
						list = (List<ClosestPointsPairBetweenTwoCurves>)list2;
						if (list.Count > 0 && list[0].Distance <= halfWeightOfWall)
						{
							result = true;
							break;
						}
					}
					catch (Exception ex)
					{
						ProjectData.SetProjectError(ex);
						ProjectData.ClearProjectError();
					}
					num3++;
				}
				return result;
			}
		}

		/// <summary>
		/// Returns an empty list when the railing has no top rail element. Otherwise it returns the
		/// top rail's edges from getRailgeometry with the middle-pair doubling on.
		/// </summary>
		public List<Curve> getRailgeometryTopRail(ElementId idRailing)
		{
			List<Curve> list = new List<Curve>();
			Railing railing = (Railing)doc.GetElement(idRailing);
			TopRail topRail = (TopRail)doc.GetElement(railing.TopRail);
			if (Information.IsNothing(topRail))
			{
				return list;
			}
			return getRailgeometry(railing.TopRail, isTopRailing: true);
		}

		/// <summary>
		/// Accepts only elements whose runtime type is exactly Railing or TopRail. It gathers the
		/// edges of each solid inside the element's geometry instances, converts ellipses to arcs,
		/// and passes them to SetRailingElementsCurve, which adds the results to list.
		/// </summary>
		public List<Curve> getRailgeometry(ElementId elid, bool isTopRailing = false)
		{
			List<Curve> list = new List<Curve>();
			Element element = doc.GetElement(elid);
			if ((object)element.GetType() != typeof(Railing) && (object)element.GetType() != typeof(TopRail))
			{
				return list;
			}
			GeometryElement geometryElement = element.get_Geometry(new Options());
			foreach (GeometryObject current in geometryElement)
			{
				if (current.GetType() != typeof(GeometryInstance))
				{
					continue;
				}
				GeometryInstance geometryInstance = (GeometryInstance)current;
				if (Information.IsNothing(geometryInstance))
				{
					continue;
				}
				GeometryElement instanceGeometry = geometryInstance.GetInstanceGeometry();
				foreach (GeometryObject geometryObject in instanceGeometry)
				{
					// Non-solid geometry inside the instance is skipped.
					Solid solid = geometryObject as Solid;
					if (solid == null)
					{
						continue;
					}
					List<Curve> list2 = new List<Curve>();
					foreach (Edge edge in solid.Edges)
					{
						list2.Add(edge.AsCurve());
					}
					if (isTopRailing)
					{
						DoubleMiddleCurve(ref list2);
					}
					list2 = mGeometricG.ConvertEllipseToArc(list2);
					SetRailingElementsCurve(list2, ref list);
				}
			}
			return list;
		}

		/// <summary>
		/// Repeats every pair of edges and then drops the first two and last two entries, so the
		/// inner pairs appear twice while the end pairs appear once. For example, [a,b,c,d,e,f]
		/// becomes [a,b,c,d,c,d,e,f]. The count must be even, since i + 1 is read for each even i.
		/// </summary>
		public void DoubleMiddleCurve(ref List<Curve> cacil)
		{
			List<Curve> list = new List<Curve>();
			checked
			{
				int num = cacil.Count - 1;
				for (int i = 0; i <= num; i += 2)
				{
					list.Add(cacil[i]);
					list.Add(cacil[i + 1]);
					list.Add(cacil[i]);
					list.Add(cacil[i + 1]);
				}
				list.RemoveAt(0);
				list.RemoveAt(0);
				list.RemoveAt(list.Count - 1);
				list.RemoveAt(list.Count - 1);
				cacil = list;
			}
		}

		/// <summary>
		/// Groups the edges with clRELs. Groups typed "HC" or "VC" are converted into rectangle
		/// lines relative to CrvZ0, and an empty type adds the edges unchanged. A conversion that
		/// throws drops only that group, and other types are ignored.
		/// </summary>
		public void SetRailingElementsCurve(List<Curve> cacil, ref List<Curve> ca)
		{
			clRELs clRELs = new clRELs(doc, cacil);
			int num = clRELs.lRel.Count - 1;
			for (int i = 0; i <= num; i = checked(i + 1))
			{
				string rELType = clRELs.lRel[i].RELType;
				if (Operators.CompareString(rELType, "HC", false) == 0)
				{
					List<Curve> list;
					try
					{
						list = mFunction.CilinderEdgeLinesToRectangleLine(doc, CrvZ0, clRELs.lRel[i].crvs);
					}
					catch (Exception ex)
					{
						ProjectData.SetProjectError(ex);
						list = null;
						ProjectData.ClearProjectError();
					}
					if (list != null)
					{
						ca.AddRange(list);
					}
				}
				else if (Operators.CompareString(rELType, "VC", false) == 0)
				{
					List<Curve> list;
					try
					{
						list = mFunction.CilinderVerticalEdgeLinesToRectangleLine(doc, CrvZ0, clRELs.lRel[i].crvs);
					}
					catch (Exception ex3)
					{
						ProjectData.SetProjectError(ex3);
						list = null;
						ProjectData.ClearProjectError();
					}
					if (list != null)
					{
						ca.AddRange(list);
					}
				}
				else if (Operators.CompareString(rELType, "", false) == 0)
				{
					ca.AddRange(clRELs.lRel[i].crvs);
				}
			}
		}

		/// <summary>
		/// Delegates to CreateFamilyOrLoad, using the view's name as the family type name, and
		/// always returns null.
		/// </summary>
		public object CreateDetailComponent(ViewSection ew, bool isXYChange, string railName, bool bExceptionSet, ref List<clRailingV> Virgins)
		{
			object result = default(object);
			CreateFamilyOrLoad(bExceptionSet, railName, ((Element)ew).Name, pInsertRailing, ref Virgins);
			return result;
		}

		/// <summary>
		/// Strips every '+' and double-quote character. For example, a"b+c becomes abc.
		/// </summary>
		public string DelIllegalCharFromName(string Name)
		{
			Name = Name.Replace("+", "");
			return Name.Replace("\"", "");
		}

		/// <summary>
		/// Uses the sibling English folder of the family template path: for C:\T\X it becomes
		/// C:\T\English, with the file Metric Detail Item.rft. AddElementsToFamilyTemplate builds
		/// the family document, which is then loaded into doc with the custom load option, and the
		/// resulting Family is returned.
		/// </summary>
		public Family CreateFamilyOrLoad(bool bExceptionSet, string famName, string TypeName, XYZ pInsertRailing, ref List<clRailingV> Virgins)
		{
			string text = uiapp.Application.FamilyTemplatePath;
			text = text.Substring(0, text.LastIndexOf("\\")) + "\\English";
			string text2 = System.IO.Path.Combine(text, "Metric Detail Item.rft");
			string text3 = System.IO.Path.Combine(System.IO.Path.GetTempPath(), famName + ".rfa");
			Document document = AddElementsToFamilyTemplate(text2, text3, famName, bExceptionSet, TypeName, pInsertRailing, ref Virgins);
			Family result = null;
			Transaction transaction = new Transaction(doc, "Create Family");
			transaction.Start();
			clTypeRailingDel.CustomFamilyLoadOption myFamilyOption = new clTypeRailingDel.CustomFamilyLoadOption();
			bool overwriteParameterValues = true;
			myFamilyOption.OnFamilyFound(true, out overwriteParameterValues);
			transaction.Commit();
			result = document.LoadFamily(doc, myFamilyOption);
			return result;
		}

		/// <summary>
		/// Removes each General-group Yes/No parameter whose name matches no family type name,
		/// walking backwards. It always returns null. This needs an open transaction on the family
		/// document.
		/// </summary>
		public object delNotNeedExistingParameters(ref FamilyManager FamilyMgr)
		{
			List<string> list = new List<string>();
			object result = default(object);
			foreach (FamilyType type in FamilyMgr.Types)
			{
				list.Add(type.Name);
			}
			List<FamilyParameter> list2 = FamilyMgr.GetParameters().Where((FamilyParameter f) => !list.Contains(f.Definition.Name)).ToList();
			if (list2.Any())
			{
				checked
				{
					for (int num = list2.Count - 1; num >= 0; num += -1)
					{
						if (list2[num].Definition.GetGroupTypeId() == GroupTypeId.General && list2[num].Definition.GetDataType() == SpecTypeId.Boolean.YesNo)
						{
							FamilyMgr.RemoveParameter(list2[num]);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Opens the family named famName, or a new one from the template, and makes sure type
		/// TypeName exists with a Yes/No parameter of the same name. It draws geometry as detail
		/// curves in a separate new family and loads that family into this one. It then places the
		/// nested family's TypeName symbol at pInsertRailing and links its instance parameter to
		/// the type's Yes/No parameter. The edited family document is returned.
		/// </summary>
		public Document AddElementsToFamilyTemplate(string _path, string _newpath, string famName, bool bExceptionSet, string TypeName, XYZ pInsertRailing, ref List<clRailingV> Virgins)
		{
			string famName2 = famName;
			Element element = new FilteredElementCollector(doc).OfClass(typeof(Family)).FirstOrDefault((Element x) => Operators.CompareString(x.Name, famName2, false) == 0);
			Document document = Getfdoc(_newpath, _path, (Family)element, famName);
			FamilyManager familyManager = document.FamilyManager;
			FamilyType familyType = null;
			bool flag = false;
			checked
			{
				foreach (FamilyType type in familyManager.Types)
				{
					if (Operators.CompareString(type.Name, TypeName, false) == 0)
					{
						familyType = type;
						flag = true;
						break;
					}
				}
				Transaction transaction = new Transaction(document, "Add Detail Curves");
				transaction.Start();
				delNotNeedExistingParameters(ref familyManager);
				FamilyParameter parameter;
				if (!flag)
				{
					familyType = CreateNewFamilyType(familyManager, TypeName);
					// The new type gets a type-level Yes/No parameter named after itself.
					// SetParameterValues then sets, for every type, the parameter named after that
					// type to 1.
					parameter = familyManager.AddParameter(familyType.Name, GroupTypeId.General, SpecTypeId.Boolean.YesNo, isInstance: false);
					SetParameterValues(ref familyManager);
				}
				else
				{
					parameter = familyManager.get_Parameter(familyType.Name);
				}
				familyManager.CurrentType = familyType;
				CurveArray curveArray = new CurveArray();
				int num = geometry.Count - 1;
				for (int i = 0; i <= num; i++)
				{
					int num2 = geometry[i].Count - 1;
					for (int j = 0; j <= num2; j++)
					{
						try
						{
							// Curves pass through CurveYZChange before they are added to the
							// array.
							Curve curve = mFunction.CurveYZChange(geometry[i][j]);
							curveArray.Append(curve);
						}
						catch (Exception ex) when (bExceptionSet)
						{
							ProjectData.SetProjectError(ex);
							ProjectData.ClearProjectError();
						}
					}
				}
				transaction.Commit();
				Document document2 = uiapp.Application.NewFamilyDocument(_path);
				Autodesk.Revit.Creation.FamilyItemFactory familyCreate = document2.FamilyCreate;
				Transaction transaction2 = new Transaction(document2, "Add Detail Curves");
				transaction2.Start();
				ElementClassFilter filter2 = new ElementClassFilter(typeof(View));
				FilteredElementCollector filteredElementCollector2 = new FilteredElementCollector(document2);
				filteredElementCollector2.WherePasses(filter2);
				List<Element> list3 = filteredElementCollector2.ToList();
				// Detail curves go into the first ViewPlan found in the new family document.
				View obj = (View)(from M in list3.ToList()
					where M.GetType().Equals(typeof(ViewPlan))
					select M).ToList().FirstOrDefault();
				familyCreate.NewDetailCurveArray(obj, curveArray);
				transaction2.Commit();
				Family fam = document2.LoadFamily(document, new clTypeRailingDel.CustomFamilyLoadOption());
				Transaction transaction3 = new Transaction(document, "Add Detail Curves2");
				transaction3.Start();
				// The first symbol is the default, and it is replaced by any symbol named
				// TypeName. An inactive symbol is activated before placement.
				FamilySymbol symbol = (FamilySymbol)document.GetElement((from fe in fam.GetFamilySymbolIds()
					select fe).ToList().ElementAtOrDefault(0));
				int num4 = fam.GetFamilySymbolIds().Count - 1;
				for (int k = 0; k <= num4; k++)
				{
					if (Operators.CompareString(document.GetElement((from fe in fam.GetFamilySymbolIds()
						select fe).ToList().ElementAtOrDefault(k)).Name, TypeName, false) == 0)
					{
						symbol = (FamilySymbol)document.GetElement((from fe in fam.GetFamilySymbolIds()
							select fe).ToList().ElementAtOrDefault(k));
					}
				}
				if (!symbol.IsActive)
				{
					symbol.Activate();
				}
				View view2 = (View)(from M in new FilteredElementCollector(document).OfClass(typeof(View)).ToList()
					where M.GetType().Equals(typeof(ViewPlan))
					select M).FirstOrDefault();
				FamilyInstance familyInstance = document.FamilyCreate.NewFamilyInstance(pInsertRailing, symbol, view2);
				familyManager.AssociateElementParameterToFamilyParameter(familyInstance.get_Parameter((BuiltInParameter)(-1006205L)), parameter);
				transaction3.Commit();
				return document;
			}
		}

		public List<string> GetListOfTypeName(FamilyManager FamilyMgr)
		{
			List<string> result = new List<string>();
			int num = FamilyMgr.Types.Size - 1;
			checked
			{
				for (int i = 0; i <= num; i++)
				{
					FamilyType familyType = (FamilyType)FamilyMgr.Types.Cast<object>().ElementAtOrDefault(i);
					result.Add(familyType.Name);
				}
				return result;
			}
		}

		/// <summary>
		/// For each family type, makes it current and sets the General parameter bearing its name
		/// to 1. Setting and clearing a formula first removes any existing formula. First throws
		/// when a type has no parameter of its name.
		/// </summary>
		public void SetParameterValues(ref FamilyManager FamilyMgr)
		{
			List<FamilyParameter> list = (from t in FamilyMgr.GetParameters()
				where t.Definition.GetGroupTypeId() == GroupTypeId.General
				select t).ToList();
			if (list.Any())
			{
				foreach (FamilyType type in FamilyMgr.Types)
				{
					FamilyType familyType = type;
					FamilyMgr.CurrentType = familyType;
					FamilyParameter item = list.Where((FamilyParameter g) => Operators.CompareString(familyType.Name, g.Definition.Name, false) == 0).First();
					FamilyMgr.SetFormula(item, "0=1");
					FamilyMgr.SetFormula(item, null);
					FamilyMgr.Set(item, 1);
				}
			}
		}

		/// <summary>
		/// Finds the first name of the form _n, starting from n = 1, that no Family in fdoc uses.
		/// ffdoc is then saved under that name in _newpath's folder, overwriting any file. For
		/// example, with families _1 and _2 present, it saves as _3.rfa.
		/// </summary>
		public void SaveFfdoc(ref Document fdoc, ref Document ffdoc, string _newpath)
		{
			SaveAsOptions saveAsOptions = new SaveAsOptions();
			saveAsOptions.OverwriteExistingFile = true;
			int num = 1;
			string Fname = "_" + num.ToString();
			checked
			{
				object obj;
				do
				{
					Fname = "_" + num.ToString();
					obj = new FilteredElementCollector(fdoc).OfClass(typeof(Family)).Where((Element x) => Operators.CompareString(x.Name, Fname, false) == 0).FirstOrDefault();
					num++;
				}
				while (!Information.IsNothing(obj));
				ffdoc.SaveAs(_newpath.Replace(System.IO.Path.GetFileName(_newpath), Fname + ".rfa"), saveAsOptions);
			}
		}

		public FamilyType CreateNewFamilyType(FamilyManager FamilyMgr, string TypeName)
		{
			FamilyType result = FamilyMgr.NewType(TypeName);
			return result;
		}

		/// <summary>
		/// Opens fam for editing when it exists, and otherwise creates a new family document from
		/// the template. Detail item types named in GetListOffDetailItems are then removed, using
		/// the view names of doc.
		/// </summary>
		public Document Getfdoc(string _newpath, string templateFullName, Family fam, string famname)
		{
			Document editableDoc = default(Document);
			List<string> listOffDetailItems = mFunction.GetListOffDetailItems(doc, famname);
			if (!Information.IsNothing(fam))
			{
				editableDoc = doc.EditFamily(fam);
			}
			if (Information.IsNothing(editableDoc))
			{
				editableDoc = ((fam != null) ? doc.EditFamily(fam) : uiapp.Application.NewFamilyDocument(templateFullName));
			}
			ElementClassFilter filter = new ElementClassFilter(typeof(View));
			List<string> list = new FilteredElementCollector(doc).WherePasses(filter).Select((Element f) => f.Name).ToList();
			if (!Information.IsNothing(listOffDetailItems))
			{
				prjUE.clTypeRailingDel.DelTypesByList(ref editableDoc, listOffDetailItems, list);
			}
			return editableDoc;
		}

		/// <summary>
		/// Builds one filled region per geometry outline in elevationView and returns their ids. It
		/// returns an empty list when geometry is null. Each outline is shifted by pX along X, or
		/// along Y after CurveXYChange when bXYChange is set, and chained into a CurveLoop before
		/// RentaVex processing.
		/// </summary>
		public List<ElementId> drawRailing(Document doc, View elevationView, bool bXYChange, double pX, int version, string railingtypeName)
		{
			List<ElementId> result;
			if (Information.IsNothing(geometry))
			{
				result = new List<ElementId>();
			}
			else
			{
				List<ElementId> list = new List<ElementId>();
				checked
				{
					int num = geometry.Count - 1;
					for (int i = 0; i <= num; i++)
					{
						List<CurveLoop> list3 = new List<CurveLoop>();
						CurveLoop curveLoop = new CurveLoop();
						int num2 = geometry[i].Count - 1;
						for (int j = 0; j <= num2; j++)
						{
							XYZ b = new XYZ(pX, 0.0, 0.0);
							Curve curve;
							if (bXYChange)
							{
								curve = mFunction.CurveXYChange(geometry[i][j]);
								b = new XYZ(0.0, pX, 0.0);
							}
							else
							{
								curve = geometry[i][j];
							}
							Transform transform = Transform.CreateTranslation(b);
							curve = curve.CreateTransformed(transform);
							// A curve is appended as is when it starts where the loop ends
							// (XYZCompare 8). When the loop holds one mismatched curve, that curve
							// is reversed first. After that the new curve or its reverse is
							// appended, and a curve that still fails is skipped.
							if (curveLoop.Count() == 0 || mFunction.XYZCompare(curveLoop.ToList()[curveLoop.ToList().Count - 1].GetEndPoint(1), curve.GetEndPoint(0), 8))
							{
								curveLoop.Append(curve);
								continue;
							}
							if (curveLoop.Count() == 1)
							{
								Curve curve2 = curveLoop.ToList()[0].CreateReversed();
								curveLoop = new CurveLoop();
								curveLoop.Append(curve2);
							}
							try
							{
								if (mFunction.XYZCompare(curveLoop.ToList()[curveLoop.ToList().Count - 1].GetEndPoint(1), curve.GetEndPoint(0), 8))
								{
									curveLoop.Append(curve);
								}
								else
								{
									curveLoop.Append(curve.CreateReversed());
								}
							}
							catch (Exception ex)
							{
								ProjectData.SetProjectError(ex);
								ProjectData.ClearProjectError();
							}
						}
						list3.Add(curveLoop);
						list3 = (List<CurveLoop>)ClRentaVex.GetCurveLoopsAfterRentaVex(list3, bXYChange);
						FilteredElementCollector obj = new FilteredElementCollector(doc).OfClass(typeof(FilledRegionType));
						IEnumerable<FilledRegionType> myPatterns = from FilledRegionType pattern in obj
							select pattern;
						// Gets or creates the fill type named railingtypeName through getRegType,
						// then resolves the railing fill type from it with
						// GetRailingFilledRegionType.
						FilledRegionType regType = (FilledRegionType)getRegType(railingtypeName, myPatterns, version);
						FilledRegionType railingType = GetRailingFilledRegionType(myPatterns, regType, version, railingtypeName);
						try
						{
							FilledRegion filledRegion = FilledRegion.Create(doc, ((Element)railingType).Id, ((Element)elevationView).Id, list3);
							list.Add(((Element)filledRegion).Id);
							List<GraphicsStyle> list4 = new FilteredElementCollector(doc).OfClass(typeof(GraphicsStyle)).Cast<GraphicsStyle>().ToList();
							GraphicsStyle graphicsStyle = default(GraphicsStyle);
							using (List<GraphicsStyle>.Enumerator enumerator = list4.GetEnumerator())
							{
								while (enumerator.MoveNext())
								{
									GraphicsStyle current = enumerator.Current;
									// The line style is the GraphicsStyle whose category id, as a
									// string, equals the fixed value in this comparison.
									if (Operators.CompareString(current.GraphicsStyleCategory.Id.ToString(), "-2000064", false) == 0)
									{
										graphicsStyle = current;
										break;
									}
								}
							}
							filledRegion.SetLineStyleId(((Element)graphicsStyle).Id);
						}
						catch (Exception ex3)
						{
							ProjectData.SetProjectError(ex3);
							ProjectData.ClearProjectError();
						}
					}
					result = list;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the fill type named newpatName. If none exists, it duplicates the first
		/// available type under that name, sets both pattern colours to RGB 220,220,220, clears the
		/// background fill pattern, and sets the foreground to the first solid fill when that
		/// parameter exists. Masking is then disabled. Duplicating needs an open transaction.
		/// </summary>
		public object getRegType(string newpatName, IEnumerable<FilledRegionType> myPatterns, int Version)
		{
			FilledRegionType result = default(FilledRegionType);
			IEnumerable<FilledRegionType> source = myPatterns.Where((FilledRegionType f) => Operators.CompareString(((Element)f).Name, newpatName, false) == 0);
			if (!source.Any())
			{
				result = myPatterns.ElementAtOrDefault(0);
				FilledRegionType regType = (FilledRegionType)((ElementType)result).Duplicate(newpatName);
				ClPattern clPattern = new ClPattern(regType);
				int num = mGeometricG.ToColorParameterValue(220, 220, 220);
				clPattern.pBackgroundPatternColor.Set(num);
				clPattern.pForegroundPatternColor.Set(num);
				FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
				IEnumerable<FillPatternElement> source2 = filteredElementCollector.OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>();
				FillPatternElement solidFillPatern = source2.First((FillPatternElement a) => a.GetFillPattern().IsSolidFill);
				clPattern.pBackgroundFillPattern.Set(ElementId.InvalidElementId);
				if (!Information.IsNothing(clPattern.pForegroundFillPattern))
				{
					clPattern.pForegroundFillPattern.Set(((Element)solidFillPatern).Id);
				}
				mGeometricG.DisableMasking(ref regType);
				result = regType;
			}
			else
			{
				result = source.First();
			}
			return result;
		}

		/// <summary>
		/// Returns the existing fill type named RailType. If none exists, it duplicates regType
		/// under that name and gives it a solid foreground fill in RGB 220,220,220 through
		/// setForegroundForFilledRegionType.
		/// </summary>
		public FilledRegionType GetRailingFilledRegionType(IEnumerable<FilledRegionType> myPatterns, FilledRegionType regType, int version, string RailType)
		{
			IEnumerable<FilledRegionType> IntFilRegion = myPatterns.Where((FilledRegionType f) => Operators.CompareString(((Element)f).Name, RailType, false) == 0);
			if (IntFilRegion.Any())
			{
				FilledRegionType filledRegionType = IntFilRegion.ElementAtOrDefault(0);
				return filledRegionType;
			}
			FilledRegionType filledRegionType2 = (FilledRegionType)((ElementType)regType).Duplicate(RailType);
			FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
			IEnumerable<FillPatternElement> source = filteredElementCollector.OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>();
			FillPatternElement fp = source.First((FillPatternElement a) => a.GetFillPattern().IsSolidFill);
			mGeometricG.setForegroundForFilledRegionType(ref filledRegionType2, ((Element)fp).Id, new Color(220, 220, 220));
			return filledRegionType2;
		}
	}
}
