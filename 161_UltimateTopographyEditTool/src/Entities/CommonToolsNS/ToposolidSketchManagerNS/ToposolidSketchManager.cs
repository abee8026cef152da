/*
 * Edits the boundary sketch of a Revit Toposolid or Floor. Init stores the element's document,
 * sketch and failure preprocessor, and every other method relies on those fields. Each public edit
 * opens a SketchEditScope on the sketch, runs Revit transactions that have the preprocessor
 * attached, and commits the scope through that preprocessor. When ModifySketch deletes a line that
 * sits just off a horizontal, vertical or diagonal axis, it moves the line aside instead of
 * deleting it. AddAndRemoveCirclesWithSkecthExtension temporarily swaps the sketch for an enlarged
 * bounding rectangle, adds and removes circles, then puts the original curves back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchManagerNS
{
	internal class ToposolidSketchManager : IToposolidSketchManager
	{
		private readonly IRectangleCreator _rectangleCreator;
		/// <summary>
		/// These fields stay null until Init succeeds, so calling an edit method first fails when
		/// it reads them.
		/// </summary>
		private Document _doc;
		private Sketch _sketch;
		private IToposolidFailurePreProcessor _toposolidFailurePreProcessor;

		public ToposolidSketchManager(IRectangleCreator rectangleCreator)
		{
			_rectangleCreator = rectangleCreator;
		}
		/// <summary>
		/// A null element returns without changing anything, which leaves any earlier state in
		/// place. If the sketch id does not resolve to a Sketch, _sketch becomes null.
		/// </summary>
		public void Init(Toposolid toposolid)
		{
			if (toposolid is null)
			{
				return;
			}
			_doc = toposolid.Document;
			_sketch = _doc.GetElement(toposolid.SketchId) as Sketch;
			_toposolidFailurePreProcessor = IoCContainer.ResolveMain<IToposolidFailurePreProcessor>();
		}

		/// <summary>
		/// The Z of the sketch plane origin, used as the height at which new curves are placed.
		/// </summary>
		private double CalculateElevation()
		{
			return _sketch.SketchPlane.GetPlane().Origin.Z;
		}

		/// <summary>
		/// This overload also resolves the failure preprocessor, like the Toposolid overload.
		/// </summary>
		public void Init(Floor toposolid)
		{
			if (toposolid is null)
			{
				return;
			}
			_doc = toposolid.Document;
			_sketch = _doc.GetElement(toposolid.SketchId) as Sketch;
			_toposolidFailurePreProcessor = IoCContainer.ResolveMain<IToposolidFailurePreProcessor>();
		}

		public void ModifySketch(IList<ElementId> idsToDelete, IList<Curve> curvesToAdd)
		{
			// When there is nothing to delete or add, no scope is opened.
			if (!idsToDelete.Any() && !curvesToAdd.Any())
			{
				return;
			}
			using var scope = new SketchEditScope(_doc, "Unnamed");
			scope.Start(_sketch.Id);
			// DeleteIds runs its own transactions inside the scope that is already open, so
			// deletion happens before the curves are created.
			if (idsToDelete.Any())
			{
				DeleteIds(idsToDelete);
			}

			using var transaction = new Transaction(_doc, "Создание набросков");
			// The preprocessor receives the transaction before it starts. An empty curvesToAdd
			// still starts and commits this transaction, with nothing created in it.
			_toposolidFailurePreProcessor.Set(transaction);

			transaction.Start();
			CreateNewCurveElements(curvesToAdd);
			transaction.Commit();
			_doc.Regenerate();

			scope.Commit(_toposolidFailurePreProcessor);
		}

		private IList<CurveElement> GetAllValidCurveElements()
		{
			// Sketch members that do not resolve, are no longer valid, or are not curve elements
			// are dropped.
			return _sketch
				.GetAllElements()
				.Select(_doc.GetElement)
				.Where(x => x?.IsValidObject ?? false)
				.Where(x => x is CurveElement)
				.Cast<CurveElement>()
				.ToList();
		}

		private void DeleteIds(IList<ElementId> idsToDelete)
		{
			// Ids that do not resolve to curve elements are silently skipped.
			var allElementsOnPlacement = idsToDelete
				.Select(_doc.GetElement)
				.Where(x => x is CurveElement)
				.Cast<CurveElement>()
				.ToList();
			
			// Curves that are not slightly skewed from an axis land here and are deleted; skewed
			// lines go to the other list.
			var elementsOnAxis = allElementsOnPlacement
				.Where(x => !IsSlightlyOfAxis(x))
				.ToList();

			var slightlyOfAxisElements = allElementsOnPlacement
				.Except(elementsOnAxis)
				.ToList();

			DeleteElements(elementsOnAxis);
			FixSlightlyOfAxisElements(slightlyOfAxisElements);
		}

		private void FixSlightlyOfAxisElements(List<CurveElement> invalidElements)
		{
			// maxX is the largest X of any remaining sketch curve plus 16, or 0 if the sketch has
			// none. Because on-axis deletion has already run, the skewed elements themselves count
			// toward this value.
			var allValidCurveElements = GetAllValidCurveElements();
			var maxX = allValidCurveElements.Any()
				? allValidCurveElements.SelectMany(s => s.GeometryCurve.Tessellate()).Max(x => x.X) + 16
				: 0;

			var elevation = CalculateElevation();
			using var transaction = new Transaction(_doc);
			transaction.Start("Создание линий");
			// Each skewed element is reshaped into a unit line along +Y, each one 10 further right
			// than the last. For example, with maxX 116 the lines start at X 116, 126 and 136, at
			// Y 0 and the sketch elevation.
			for (int i = 0; i < invalidElements.Count; i++)
			{
				var invalidElement = invalidElements[i];
				var startPoint = new XYZ(maxX + 10 * i, 0, elevation);
				var curve = Line.CreateBound(startPoint, startPoint + XYZ.BasisY);
				invalidElement.SetGeometryCurve(curve, true);
			}
			transaction.Commit();
		}

		private void DeleteElements(List<CurveElement> curveElements)
		{
			if (!curveElements.Any())
			{
				return;
			}
			using var transaction = new Transaction(_doc);
			transaction.Start("Удаление элементов на оси");
			_doc.Delete(curveElements.Select(s => s.Id).ToList());
			transaction.Commit();
		}

		private bool IsSlightlyOfAxis(CurveElement slightlyOfAxisElement)
		{
			Line? line;
			// Arcs, circles and other non-line curves are never treated as skewed, so DeleteIds
			// deletes them.
			if ((line = slightlyOfAxisElement.GeometryCurve as Line) is null)
			{
				return false;
			}
			// The four axis directions and the four diagonals.
			var axises = new List<XYZ>()
			{
				XYZ.BasisX,
				XYZ.BasisX.Negate(),
				XYZ.BasisY,
				XYZ.BasisY.Negate(),
				new XYZ(-1, -1, 0).Normalize(),
				new XYZ(1, -1, 0).Normalize(),
				new XYZ(1, 1, 0).Normalize(),
				new XYZ(-1, 1, 0).Normalize()
			};
			// This picks the candidate closest to the line direction in either turning sense. The
			// list is never empty, so FirstOrDefault always returns one.
			var axis = axises.OrderBy(axis => GetMinAngleBetween(axis, line.Direction)).FirstOrDefault();
			double angleFromZeroX = line.Direction.AngleOnPlaneTo(axis, XYZ.BasisZ) * 180 / Math.PI;
			// AngleOnPlaneTo returns [0, 2π); converted to degrees, turns above 180 are taken as
			// negative deviations from the axis.
			if (angleFromZeroX > 180)
			{
				angleFromZeroX -= 360;
			}
			// A line is slightly skewed when it deviates from the nearest axis by more than the
			// angle tolerance but less than one degree; non-line curves return false earlier.
			return Math.Abs(angleFromZeroX) > _doc.Application.AngleTolerance * 180 / Math.PI
				? Math.Abs(angleFromZeroX) < 1
				: false;
		}
		
		/// <summary>
		/// The result is symmetric: a direction 359 degrees away counts as 1 degree.
		/// </summary>
		double GetMinAngleBetween(XYZ axis, XYZ lineDirection)
		{
			return Math.Min(Math.Abs(axis.AngleOnPlaneTo(lineDirection, XYZ.BasisZ)), Math.Abs(lineDirection.AngleOnPlaneTo(axis, XYZ.BasisZ)));
		}

		/// <summary>
		/// Each step commits its own sketch scope, so the added curves exist in one committed edit
		/// and are gone after the next.
		/// </summary>
		public void AddAndRemove(IList<Curve> circles)
		{
			var circleIds = AddCurves(circles);
			DeleteSketchCurvesById(circleIds);
		}

		public void RedrawCurves(IList<ElementId> borderIds)
		{
			using var scope = new SketchEditScope(_doc, "Unnamed");
			scope.Start(_sketch.Id);

			using var transaction = new Transaction(_doc, "Перерисовка");
			_toposolidFailurePreProcessor.Set(transaction);

			// Geometry is read before the elements are deleted, because afterwards the ids no
			// longer resolve. Ids that are not curve elements are deleted but not recreated.
			var curves = GetCurves(borderIds);

			transaction.Start();

			if (borderIds.Any())
			{
				_doc.Delete(borderIds);
			}
			
			// Unlike CreateNewCurveElements, this keeps each curve's original Z.
			ReCreateCurveElements(curves);

			transaction.Commit();

			scope.Commit(_toposolidFailurePreProcessor);
		}

		public IList<Curve> GetInsideCurves(IList<Curve> curves)
		{
			var validCurveElements = GetAllValidCurveElements();
			// The curve list is handed to _rectangleCreator, which returns an R-tree used as a
			// spatial index.
			var tree = _rectangleCreator.GetTree(validCurveElements.Select(s => s.GeometryCurve).ToList());
			return curves.Where(x => IsFarFromEnd(x, tree)).ToList();
		}

		/// <summary>
		/// For example, if the sketch points span X 0 to 100 and Y 0 to 50 and value is 10, the
		/// temporary rectangle runs from (-10, -10) to (110, 60).
		/// </summary>
		public void AddAndRemoveCirclesWithSkecthExtension(double value, IList<Curve> circles)
		{
			var allValidCurveElements = GetAllValidCurveElements();

			var curvesOnFloor = allValidCurveElements.Select(s => s.GeometryCurve).ToList();

			var tessallated = allValidCurveElements.SelectMany(s => s.GeometryCurve.Tessellate()).ToList();

			// An empty sketch leaves everything untouched, and the circles are not added either.
			if (!tessallated.Any())
			{
				return;
			}

			double z = tessallated.FirstOrDefault().Z;

			double minX = tessallated.Min(x => x.X) - value;
			double maxX = tessallated.Max(x => x.X) + value;
			double minY = tessallated.Min(x => x.Y) - value;
			double maxY = tessallated.Max(x => x.Y) + value;
			
			var points = new List<XYZ>
			{
				new XYZ(minX, minY, z),
				new XYZ(maxX, minY, z),
				new XYZ(maxX, maxY, z),
				new XYZ(minX, maxY, z),
			};

			var curves = new List<Curve>();

			for (int i = 0; i < points.Count; i++)
			{
				// The last corner wraps to index 0, which closes the rectangle.
				int next = i == points.Count - 1 ? 0 : i + 1;
				curves.Add(Line.CreateBound(points[i], points[next]));
			}
			
			ModifySketch(allValidCurveElements.Select(s => s.Id).ToList(), curves);
			AddAndRemove(circles);

			// This re-reads the sketch, so lines that the first call moved aside are now parallel
			// to Y and get deleted along with the rectangle. The saved original geometry is then
			// re-added at the sketch elevation.
			var idsToDelete = GetAllValidCurveElements().Select(s => s.Id).ToList();

			ModifySketch(idsToDelete, curvesOnFloor);
		}

		private bool IsFarFromEnd(Curve curve, RTree.RTree<Curve> rTree)
		{
			var points = curve.Tessellate();
			var rectangle = _rectangleCreator.GetRectangle(curve, 50);
			
			// A curve is kept when every indexed curve whose entry intersects its rectangle stays
			// more than 50 from each of its tessellated points. A curve with no intersecting
			// entries is also kept.
			return rTree.Intersects(rectangle).All(x => points.All(y => x.Distance(y) > 50));
		}

		private void ReCreateCurveElements(IList<Curve> curves)
		{
			foreach (var curve in curves)
			{
				_doc.Create.NewModelCurve(curve, _sketch.SketchPlane);
			}
		}

		private IList<Curve> GetCurves(IList<ElementId> borderIds)
		{
			return borderIds
				.Select(_doc.GetElement)
				.Where(x => x is CurveElement)
				.Cast<CurveElement>()
				.Select(s => s.GeometryCurve)
				.ToList();
		}

		private void DeleteSketchCurvesById(IList<ElementId> ids)
		{
			if (!ids.Any())
			{
				return;
			}
			using var scope = new SketchEditScope(_doc, "Unnamed");
			scope.Start(_sketch.Id);
			using var transaction = new Transaction(_doc, nameof(_doc.Delete));
			_toposolidFailurePreProcessor.Set(transaction);
			transaction.Start();
			_doc.Delete(ids);
			transaction.Commit();
			scope.Commit(_toposolidFailurePreProcessor);
		}

		private IList<ElementId> AddCurves(IList<Curve> circles)
		{
			IList<ElementId> result;
			using var scope = new SketchEditScope(_doc, "Unnamed");
			scope.Start(_sketch.Id);
			using var transaction = new Transaction(_doc);
			_toposolidFailurePreProcessor.Set(transaction);

			transaction.Start("Новые линии");
			result = CreateNewCurveElements(circles);
			transaction.Commit();

			scope.Commit(_toposolidFailurePreProcessor);
			return result;
		}

		private IList<ElementId> CreateNewCurveElements(IList<Curve> curves)
		{
			var result = new List<ElementId>();
			var plane = _sketch.SketchPlane;
			var elevation = CalculateElevation();

			foreach (var curve in curves)
			{
				var firstElement = curve.Tessellate().FirstOrDefault();
				// An empty tessellation is treated as Z 0.
				double z = firstElement is null ? 0 : firstElement.Z;
				double elevationChange = elevation - z;
				// Each curve is shifted vertically so its first tessellated point lies at the
				// sketch elevation. For example, with elevation 5 and a first point at Z 2, the
				// curve is moved up by 3.
				Transform transform = Transform.CreateTranslation(XYZ.BasisZ * elevationChange);
				var modelCurve = _doc.Create.NewModelCurve(curve.CreateTransformed(transform), plane);
				// The returned ids follow the order of the input curves.
				result.Add(modelCurve.Id);
			}
			return result;
		}
	}
}
