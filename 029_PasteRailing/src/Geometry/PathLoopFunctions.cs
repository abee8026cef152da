/*
 * Orders and extends PathLoop objects that are built from fragments carrying wall ids.
 * ReorientationPathLoops chains a list of loops so that each next loop starts near where the
 * previous one ends, and it flips a loop when its far end is the closer one. GrowingRight and
 * GrowingLeft extend one loop by attaching a matching fragment at its end1 or end0 side. They
 * first call IsBadCrossLoop to refuse a fragment whose free end lands on a point the loop already
 * passed. On success they change the passed loop and remove the fragment from the shared list in
 * place through ref.
 */
using Autodesk.Revit.DB;
using PasteRailing.MainLogic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PasteRailing.Geometry
{
	internal static class PathLoopFunctions
	{
		#region Переориентация границ

		/// <summary>
		/// Возвращает набор PathLoop ориентированных так, чтобы начало каждого смежного лежало в конце предыдущего
		/// </summary>
		/// <param name="pathLoops"></param>
		/// <returns></returns>
		public static List<PathLoop> ReorientationPathLoops(List<PathLoop> pathLoops)
		{
			// Zero or one loop needs no ordering, so the same list instance is returned rather
			// than a copy.
			if (pathLoops.Count < 2)
				return pathLoops;
		
			var orient = new List<PathLoop>();
			// This is a working copy: chained loops are removed from it, so the caller's list
			// keeps its items.
			var crp = new List<PathLoop>(pathLoops);

			PathLoop current;

			orient.Add((current = crp.First()));
			crp.Remove(current);

			// Each pass removes exactly one loop, so the while loop ends when crp is empty; the
			// cap of twice the count only bounds the number of passes.
			var i = crp.Count * 2;

			while (crp.Count > 0 && i-- > 0)
			{
				// Найти ближайший к концу конечной ТРП
				nearestLoop();

				// Ориентация
				void nearestLoop()
				{
					// Only a candidate closer than 12 replaces the default, so if none is that
					// close, the first remaining loop is taken unflipped. For example, distances
					// of 3 to a loop's end0 and 1 to its end1 pick that loop's end1, and the loop
					// is flipped.
					var min_dist = 12.0;
					bool course = true;
					PathLoop nearest = crp.First();
					crp.ForEach((trp) =>
					{

						var dist =
							current.end1.Last()
							.DistanceTo(
								trp.end0.Last());

						if (dist < min_dist)
						{
							min_dist = dist; nearest = trp; course = true;
						}

						dist = current.end1.Last()
							.DistanceTo(
								trp.end1.Last());

						if (dist < min_dist) { nearest = trp; min_dist = dist; course = false; }
					});

					// Flipping reverses the curve order and each curve, swaps the end lists and
					// reverses the host order, so the old end1 becomes the new start.
					if (!course)
					{
						var am = nearest.path
							.Reverse()
							.ToList();

						CurveLoop newLoop = new CurveLoop();

						foreach (var curve in am)
						{
							newLoop.Append(curve.CreateReversed());
						}

						var n = new PathLoop(
							newLoop,
							nearest.hosts,
							nearest.end1,
							nearest.end0
							);

						n.hosts.Reverse();

						current = n;
						orient.Add(n);
					}

					else
					{
						current = nearest;
						orient.Add(nearest);
					}
					crp.Remove(nearest);
				}
			}

			return pathLoops = orient;
		}

		/// <summary>
		/// Определяет, является ли петля плохо скрещивающейся
		/// </summary>
		/// <param name="newEndPoint"></param>
		/// <param name="pathLoop"></param>
		/// <returns></returns>
		public static bool IsBadCrossLoop(XYZ newEndPoint, ref PathLoop pathLoop)
		{
			bool bad_cross = true;

			bad_cross = biGO(pathLoop.end0);

			if (bad_cross) 
				return bad_cross;

			bad_cross = biGO(pathLoop.end1);

			return bad_cross;

			// Only X and Y are compared, within 1e-6, and Z is ignored. A match at the last index
			// is the loop's current tip and is allowed, while an earlier match returns true at
			// once. For example, with end = [A, B, C], C gives false and A gives true.
			bool biGO(List<XYZ> end)
			{

				for (int i = 0; i < end.Count; i += 1)
				{

					if (Math.Abs(end[i].X - newEndPoint.X) < 1e-6)
					{
						if (Math.Abs(end[i].Y - newEndPoint.Y) < 1e-6)
						{
							if (i == end.Count - 1)
							{
								return false;
							}
							
							return true;
						}
					}

				}

				return false;
			}
		}
		#endregion

		#region Массовые PathLoop-аддиторы 

		/// <summary>
		/// Returns true only when all hosts are one and the same wall id and it equals the
		/// fragment's; an empty host list gives false.
		/// </summary>
		public static bool isSingleHost(PathLoop p, Fragment c) =>
			(p.hosts
				.ToHashSet()
				.Count != 1
					? false
					: p.hosts.First() == c.wallId);

		/// <summary>
		/// Выращивание петли справа
		/// </summary>
		/// <param name="pathLoop"></param>
		/// <param name="fragments"></param>
		/// <returns></returns>
		public static bool GrowingRight(
			ref PathLoop pathLoop,
			ref List<Fragment> fragments)
		{
			bool result = false;

			// A ref parameter cannot be captured by a lambda, so the loop is copied to a local for
			// the Where filters.
			var loop = pathLoop;

			var cs = fragments
					.Where(c => c.EqualsStartEnd(loop.end1.Last())
						|| c.EqualsEndStart(loop.end1.Last()))
					.ToList(); 

			if (cs.Count > 0)
			{
				foreach (var c in cs)
				{
					try
					{
						// A fragment whose new end would fall on an earlier point stops the whole
						// growth with false, and the remaining candidates are not tried.
						if(IsBadCrossLoop(c.end1, ref pathLoop))
						{
							return false;
						}

						var length = pathLoop.path.Count();

						pathLoop.path.Append(c.path);

						pathLoop.hosts.Add(c.wallId);

						pathLoop.end1.Add(c.end1);

						// Success is judged by a change in the curve count. The first success
						// removes the fragment from the shared list and ends the search.
						var check = length != pathLoop.path.Count() ? true : false;

						if (check)
						{
							fragments.Remove(c);
							result = true;
							break;
						}
					}
					catch (Exception p)
					{

					}


				}

				if (result)
					return result;
			}

			// This second pass runs only when no forward attach succeeded. The fragment is
			// reversed, so its end0 becomes the new right tip.
			var cd = fragments
					.Where(c => c.EqualsStartEnd(loop.end1.Last())
								|| c.EqualsEndStart(loop.end1.Last()))
									.ToList();

			if (cd.Count > 0)
			{
				foreach (var c in cd)
				{
					var path = c.path.CreateReversed();

					try
					{
						if (IsBadCrossLoop(c.end0, ref pathLoop))
						{
							return false;
						}

						var count = pathLoop.path.Count();

						pathLoop.path.Append(path);

						pathLoop.hosts.Add(c.wallId);

						pathLoop.end1.Add(c.end0);

						var check = count != pathLoop.path.Count() ? true : false;

						if (check)
						{
							fragments.Remove(c);
							result = true;
							break;
						}
					}
					catch(Exception exception)
					{

					}
				}
			}

			return result;
		}

		/// <summary>
		/// Выращивание петли слева
		/// </summary>
		/// <param name="pathLoop"></param>
		/// <param name="fragments"></param>
		/// <returns></returns>
		public static bool GrowingLeft(
			ref PathLoop pathLoop,
			ref List<Fragment> fragments)
		{
			bool result = false;

			var loop = pathLoop;

			var cs = fragments
					.Where(c => c.EqualsEndStart(loop.end0.Last())
								|| c.EqualsStartEnd(loop.end0.Last()))
										.ToList();

			if (cs.Count > 0)
			{
				foreach (var c in cs)
				{
					try
					{
						if (IsBadCrossLoop(c.end0, ref pathLoop))
						{
							return false;
						}


						var length = pathLoop.path.Count();

						// CurveLoop only appends at its end, so prepending builds a new loop with
						// the fragment first, followed by the old curves.
						CurveLoop newLoop = new CurveLoop();

						newLoop.Append(c.path);

						foreach(var curve in pathLoop.path)
						{
							newLoop.Append(curve);
						}

						pathLoop.path = newLoop;

						// Hosts stay in path order by inserting at the front, while end0 grows by
						// Add, so end0.Last() is the left tip that the next call matches against.
						pathLoop.hosts.Insert(0, c.wallId);

						pathLoop.end0.Add(c.end0);

						var check = length != pathLoop.path.Count() ? true : false;

						if (check)
						{
							fragments.Remove(c);
							result = true;
							break;
						}
					}
					catch (Exception p)
					{

					}


				}

				if (result)
					return result;
			}

			//Левый конец **************************************
			var cd = fragments
					.Where(c => c.EqualsStartEnd(loop.end0.Last())
								|| c.EqualsEndStart(loop.end0.Last()))
										.ToList();

			if (cd.Count > 0)
			{
				foreach (var c in cd)
				{
					// This is the reversed fragment for the second left pass; its end1 becomes the
					// new left tip, which is why IsBadCrossLoop checks end1 here.
					var path = c.path.CreateReversed();

					try
					{
						if (IsBadCrossLoop(c.end1, ref pathLoop))
						{
							return false;
						}

						var count = pathLoop.path.Count();

						CurveLoop newLoop = new CurveLoop();

						newLoop.Append(path);

						foreach (var curve in pathLoop.path)
						{
							newLoop.Append(curve);
						}

						pathLoop.path = newLoop;

						pathLoop.hosts.Insert(0, c.wallId);

						pathLoop.end0.Add(c.end1);

						var check = count != pathLoop.path.Count() ? true : false;

						if (check)
						{
							fragments.Remove(c);
							result = true;
							break;
						}
					}
					catch (Exception exception)
					{

					}
				}
			}

			return result;
		}
		#endregion
	}
}
