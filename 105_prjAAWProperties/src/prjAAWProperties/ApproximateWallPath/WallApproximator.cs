/*
 * Replaces picked walls with chord-approximated walls in a Revit document and then tidies the
 * result. Approximate groups the picked walls into chains with GetWallsGroups and hands each chain
 * to a WallSplitter. Inside one transaction it builds the new walls, deletes the originals and
 * optionally stops wall joins. After that transaction it reshapes the new walls' profile sketches
 * to follow any bottom or top in-place voids and deletes those voids. Finally it offers to delete
 * new elements lying inside full-chord walls and returns the ids of the walls whose length matches
 * a chord length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using PluginLib.Extensions;
using PluginLib.Utils;
using prjAAWProperties.ApproximateWallPath.Splitter.Splitters;
using Solid = Autodesk.Revit.DB.Solid;

namespace prjAAWProperties.ApproximateWallPath
{
	public static class WallApproximator
	{
		/// <summary>
		/// Returns the ids of the walls in elements whose length matches one of defHeights;
		/// non-wall elements are ignored.
		/// </summary>
		private static List<ElementId> CleaningMethod(List<Element> elements, double[] defHeights)
		{
			var walls = elements.OfType<Wall>().ToList();
			var toProcess = walls.Count > 0
				? walls.Where(e => IsHostWallExists(e, defHeights)).Select(e => e.Id)
					.ToList()
				: new List<ElementId>();
			return toProcess;
		}

		private static bool IsHostWallExists(Wall e, double[] defHeights)
		{
			var curHgt = e.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble();
			// Uses exact double equality, so a wall must have exactly the requested length to
			// match.
			var isExists = defHeights.Any(hgt => curHgt.Equals(hgt));
			return isExists;
		}

		private static void MainCleaningMethod(double curHgt, Document doc, List<Element> newWalls)
		{
			using(var tr = doc.StartTransaction(StringCache.dr(1194077746)))
			{
				// Walls whose length equals curHgt act as containers; every other new element
				// whose bounding box lies inside one of them and whose length differs is gathered
				// for deletion.
				var curWalls = newWalls.OfType<Wall>().Where(e => e.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble().Equals(curHgt)).ToList();
				var deletingElements = new List<Element>();
				var wallsIds = newWalls.Select(x => x.Id).ToList();

				foreach(var w in curWalls)
				{
					var wgeo = w.get_BoundingBox(null).ToOutline();
					var wallinside = new BoundingBoxIsInsideFilter(wgeo);
					var removePanels = doc.GetCollector(wallsIds).WherePasses(wallinside).
						Where(e => e.Id != w.Id).
						Where(e => !e.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble().Equals(curHgt)).ToList();
					deletingElements.AddRange(removePanels);
				}
				Log.Debug(deletingElements.Select(x => x.Id), "");
				var test = deletingElements.Count > 0;

				if(test)
				{
					// The user is asked once for the whole batch; ids are made distinct because
					// one element can sit inside several container boxes.
					var res = MessageBox.Show(LanguageLoader.Localize(StringCache.dr(1194077734)), LanguageLoader.Localize(StringCache.dr(1194077691)), MessageBoxButton.YesNo) == MessageBoxResult.Yes;
					if(res)
						foreach(var id in deletingElements.Select(x => x.Id).Distinct().ToList())
							doc.Delete(id);
				}
			}
		}


		public static List<ElementId> Approximate(Document doc, double hordeLength, double secondHordeLength, bool keepWallsJoined, double rotateAngle, bool mergeHords)
		{
			// Joined walls cannot use a separate last chord or a rotation, so both are zeroed.
			// This also makes the next check take the single-chord path.
			if(keepWallsJoined)
			{
				secondHordeLength = 0;
				rotateAngle = 0;
			}

			bool ApproximateStandardLastHord = true;

			// A second length of zero means every chord uses hordeLength. For example, hordeLength
			// 3 and secondHordeLength 0 become 3 and 3, with the standard last-chord flag off.
			if(secondHordeLength.Equals(0))
			{
				secondHordeLength = hordeLength;
				ApproximateStandardLastHord = false;
			}

			var walls = WallApproximationHandler.PickedElements.Select(doc.GetElement).Select(w => (Wall)w).ToList();
			var dtaWalls = GetWallsGroups(walls);

			// When chords are merged the splitter receives hordeLength, otherwise 0.
			var newLenthOfWall = mergeHords ? hordeLength : 0;

			var wallProcessors = dtaWalls.Select(e => new WallSplitter(e, newLenthOfWall))
				.Where(e => e.IsValid).ToList();

			bool test = true;
			bool innerTest = false;

			var createElements = new List<Element>();
			using(var tr = doc.StartTransaction(StringCache.dr(1194077669)))
			{
				foreach(var wWalls in wallProcessors)
				{
					try
					{
						var newWalls = wWalls.Approximate(hordeLength, secondHordeLength, ApproximateStandardLastHord, rotateAngle, walls.Where(ww=>ww.CanHaveProfileSketch()).ToList());
						createElements.AddRange(newWalls);
						doc.Regenerate();
						wWalls.SpecificActions();
						// Deletes the splitter's elements after the new walls exist. Elements with
						// dependent families are deleted only if the user agrees; the question is
						// asked once, and that answer applies to every later such element in this
						// run.
						foreach(var createdElement in wWalls.Elements)
						{
							var isElementHaveReferencedInstances = createdElement.ElementHaveDependFamilies();
							if(isElementHaveReferencedInstances)
							{
								if(!innerTest)
								{
									innerTest = true;
									test = MessageBox.Show(LanguageLoader.Localize(StringCache.dr(1194077591)), LanguageLoader.Localize(StringCache.dr(1194077691)), MessageBoxButton.YesNo) ==
									       MessageBoxResult.Yes;
								}

								if(test)
								{
									doc.Delete(createdElement.Id);
								}
							}
							else
							{
								doc.Delete(createdElement.Id);
							}
						}
					}
					catch(Exception ex)
					{
						// A failing chain is logged and skipped, so the other chains are still
						// processed in the same transaction.
						Log.LogError(ex, $"{wWalls}");
					}
				}

				if(!keepWallsJoined)
				{
					try
					{
						// Stops the new walls joining each other, so each approximated segment
						// keeps its own ends.
						createElements.DisallowWallJoins();
					}
					catch(Exception error)
					{
						Log.LogError(error, string.Empty);
					}
				}

				doc.Regenerate();
			}

			// Runs after the main transaction closes, because FitProfileSketch opens its own
			// sketch edit scope and transactions.
			foreach(var wWalls in wallProcessors)
			{
				try
				{
					if(CollectionHelper.df(wWalls.BottomEditWallInPlaceVoids) ||
						CollectionHelper.df(wWalls.TopEditWallInPlaceVoids))
					{
						var bottomVoids = new List<Solid>();
						foreach(var bv in wWalls.BottomEditWallInPlaceVoids)
						{
							var bvGeo = bv.get_Geometry(new Options(){ComputeReferences = true, IncludeNonVisibleObjects = true}).OfType<Solid>().ToList();
							bottomVoids.AddRange(bvGeo);
						}

						var topVoids =new List<Solid>();
						foreach(var bv in wWalls.TopEditWallInPlaceVoids)
						{
							var bvGeo = bv.get_Geometry(new Options(){ComputeReferences = true, IncludeNonVisibleObjects = true}).OfType<Solid>().ToList();
							topVoids.AddRange(bvGeo);
						}
						
						foreach(var nw in wWalls.NewWalls)
						{
							// The void solids are read before the void elements are deleted below;
							// deleting them first would leave no geometry to fit to.
							FitProfileSketch(nw, bottomVoids, topVoids);
						}

						var tr = new Transaction(doc);
						// Starts a transaction only when the document is not already modifiable,
						// and commits only if this code started it.
						var isInTransaction = !doc.IsModifiable;
						if(isInTransaction)
						{
							tr.Start("Deleting Joined Openings");
						}
						
						foreach(var bv in wWalls.BottomEditWallInPlaceVoids.Concat(wWalls.TopEditWallInPlaceVoids))
						{
							try
							{
								doc.Delete(bv.Id);
							}catch(Exception ex){ Log.LogError(ex, $"{bv.Id}"); }
						}

						var isStarted = tr.HasStarted();
						if(isStarted)
						{
							tr.Commit();
						}
					}
				}catch(Exception ex){ Log.LogError(ex, $"{wWalls}"); }
			}

			MainCleaningMethod(hordeLength, doc, createElements);

			// Only elements that are still valid are checked, since MainCleaningMethod may have
			// deleted some of them.
			return CleaningMethod(createElements.Where(e => e.IsValidObject).ToList(), new[] { hordeLength, secondHordeLength });
		}

		/// <summary>
		/// Splits walls into chains. Each pass builds a chain from the walls not yet extracted, so
		/// every pass must yield at least one new wall or the loop cannot end.
		/// </summary>
		public static List<List<Wall>> GetWallsGroups(List<Wall> walls)
		{
			var selectedWallsGroups = new List<List<Wall>>();

			var extracted = new List<ElementId>();
			while(extracted.Count != walls.Count)
			{
				var curCategoryId = walls.Where(e => !extracted.Contains(e.Id)).ToList();
				var ch = new WallChainBuilder(curCategoryId);
				extracted.AddRange(ch.GetChainedWalls().Select(w => w.Id));
				selectedWallsGroups.Add(ch.GetChainedWalls());
			}

			return selectedWallsGroups;
		}

		/// <summary>
		/// Rebuilds a straight wall's profile as a closed polygon whose bottom and top follow the
		/// given void solids. Walls that are not lines, or that cannot have a profile sketch, are
		/// left unchanged.
		/// </summary>
		private static void FitProfileSketch(Wall w, List<Solid> bottomGeos, List<Solid> topGeos)
		{
			if(!w.CanHaveProfileSketch())
				return;
			var line = (w.Location as LocationCurve).Curve;
			var lLine = line as Line;
			if(lLine==null)
				return;
			var lp0 = line.GetEndPoint(0);
			var lp1 = line.GetEndPoint(1);
			var offset = 0.001;
			// Each probe sits 0.001 inside the wall from each end, so it hits the void rather than
			// grazing its edge.
			var lp0Inner = lp0 + lLine.Direction * offset;
			var lp1Inner = lp1 + lLine.Direction.Negate() * offset;
			var curve = new List<(XYZ,XYZ)>(){(lp0,lp0Inner),(lp1,lp1Inner)};

			var bottomPoints = new List<XYZ>();
			foreach(var pair in curve)
			{
				foreach(var solid in bottomGeos)
				{
					var box = solid.GetBoundingBox();
					var maxZ = box.Transform.OfPoint(box.Max).Z - offset;
					var minZ = box.Transform.OfPoint(box.Min).Z + offset;
					// A vertical probe spans the solid's bounding box, shrunk by the offset at
					// both ends. The lowest point inside the first bottom solid it hits becomes
					// the end's bottom height.
					var probe = Line.CreateBound(ViewHelpers.WithZ(pair.Item2, minZ), ViewHelpers.WithZ(pair.Item2, maxZ));
					var intersection = solid.IntersectWithCurve(probe, new SolidCurveIntersectionOptions(){ResultType = SolidCurveIntersectionMode.CurveSegmentsInside});
					if(intersection.Any())
					{
						var z = intersection.SelectMany(c => new[]{0, 1}.Select(i => c.GetEndPoint(i))).OrderBy(pt => pt.Z).FirstOrDefault().Z;
						bottomPoints.Add(ViewHelpers.WithZ(pair.Item1, z));
						break;
					}
				}
			}

			var topPoints = new List<XYZ>();
			foreach(var pair in curve)
			{
				foreach(var solid in topGeos)
				{
					var box = solid.GetBoundingBox();
					var maxZ = box.Transform.OfPoint(box.Max).Z - offset;
					var minZ = box.Transform.OfPoint(box.Min).Z + offset;
					var probe = Line.CreateBound(ViewHelpers.WithZ(pair.Item2, minZ), ViewHelpers.WithZ(pair.Item2, maxZ));
					var intersection = solid.IntersectWithCurve(probe, new SolidCurveIntersectionOptions(){ResultType = SolidCurveIntersectionMode.CurveSegmentsInside});
					if(intersection.Any())
					{
						// For top voids the highest inside point is taken instead.
						var z = intersection.SelectMany(c => new[]{0, 1}.Select(i => c.GetEndPoint(i))).OrderByDescending(pt => pt.Z).FirstOrDefault().Z;
						topPoints.Add(ViewHelpers.WithZ(pair.Item1, z));
						break;
					}
				}
			}

			var points = new List<XYZ>(bottomPoints);
			// The top points are reversed to close the loop as bottom-start, bottom-end, top-end,
			// top-start. Fewer than three distinct points cannot form a profile.
			points.AddRange(Enumerable.Reverse(topPoints));
			points = ViewHelpers.RemoveClosePoints(points, ApproximationDefaults.Tolerance).ToList();
			if(points.Count < 3)
				return;

			var sketch = w.Document.GetElement(w.SketchId) as Sketch;
			try
			{
				// Creates a profile sketch when the wall has none. If creation fails, the method
				// returns at the next check.
				if(!(sketch?.IsValidObject??false))
				{
					using(var tr = new Transaction(w.Document))
					{
						var inTransaction = !w.Document.IsModifiable;
						if(inTransaction)
							tr.Start("Create sketch for wall");
						try
						{
							sketch= w.CreateProfileSketch();
						}catch(Exception){}
						if(tr.HasStarted())
							tr.Commit();
					}
				}
			}
			catch{}
			if(!(sketch?.IsValidObject??false))
				return;

			using(var ed = new SketchEditScope(w.Document,"Fitting Wall Profiles of Results"))
			{
				ed.Start(sketch.Id);
				var sketchPlaneElementIds = sketch.GetAllElements();
				// New curves are placed on the sketch plane of the first existing sketch curve.
				var dynHold = (w.Document.GetElement(sketchPlaneElementIds.FirstOrDefault()) as ModelCurve)
					?.SketchPlane;
				
				using(var t = new Transaction(w.Document, "Fitting Wall Profile"))
				{
					t.Start();
					for(int j = 0; j < points.Count; j++)
					{
						// The last point joins back to index 0. With four points this gives the
						// segments 0-1, 1-2, 2-3 and 3-0.
						var ind = j.Equals(points.Count - 1) ? 0 : j + 1;
						var nLine = Line.CreateBound(points[j], points[ind]);
						w.Document.Create.NewModelCurve(nLine, dynHold);
					}

					// The old sketch elements are deleted after the new loop is drawn, and errors
					// on single deletions are ignored.
					foreach(var id in sketchPlaneElementIds)
					{
						try
						{
							w.Document.Delete(id);
						}catch(Exception){}
					}

					t.Commit();
					ed.Commit(new FailureContinuePreprocessor());
				}
			}
		}
	}
}
