/*
 * Reads a floor's geometry, vertical limits and boundary loops. GetBoundaryLoops asks the
 * application facade for the floor's boundaries. If none come back, or any loop passes
 * CurveLoopFilter, it calls RegenerateBoundaryLoops. That method flips an integer parameter inside
 * a transaction, regenerates the document, reads the boundaries again and then rolls the
 * transaction back. The resulting loops are kept only if the retry produced any.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using FilledRegionMy.IoC;

internal sealed partial class FloorGeometryReader : IElementMeasurer
{
	private const BuiltInParameter ToggledParameter = (BuiltInParameter)(-1001603);

	public List<GeometryObject> GetGeometryObjects(Element element)
	{
		// Geometry is requested with references computed and with non-visible objects included,
		// before GeometryObjectFilter is applied.
		var geometry = (element as Floor).get_Geometry(new Options
		{
			ComputeReferences = true,
			IncludeNonVisibleObjects = true
		});

		return geometry.Where(GeometryObjectFilter).Cast<GeometryObject>().ToList();
	}

	public double GetBottomElevation(Element element)
	{
		// Pads the bounding box by 1.0 internal unit below; a box spanning Z 10 to 12 gives 9 here
		// and 13 from Measure.
		return element.get_BoundingBox(null).Min.Z - 1.0;
	}

	public double Measure(Element element)
	{
		return element.get_BoundingBox(null).Max.Z + 1.0;
	}

	public List<CurveLoop> GetBoundaryLoops(Element element)
	{
		var loops = IoCContainer.ApplicationFacade.GetFloorBoundaries(element as Floor).ToList();

		if (!loops.Any())
		{
			var regeneratedLoops = new List<CurveLoop>();

			RegenerateBoundaryLoops(element, out regeneratedLoops);

			if (regeneratedLoops.Any())
			{
				loops = regeneratedLoops;
			}
		}
		else if (loops.Any(CurveLoopFilter))
		{
			var regeneratedLoops = new List<CurveLoop>();

			RegenerateBoundaryLoops(element, out regeneratedLoops);

			if (regeneratedLoops.Any())
			{
				loops = regeneratedLoops;
			}
		}

		if (!loops.Any())
		{
			return new List<CurveLoop>();
		}

		// Loops are filtered by ValidLoopFilter, mapped through LoopSelector, then filtered again
		// by NonEmptyLoopFilter.
		loops = loops.Where(ValidLoopFilter).Select(LoopSelector).ToList();

		loops = loops.Where(NonEmptyLoopFilter).ToList();

		return loops;
	}

	public void RegenerateBoundaryLoops(Element element, out List<CurveLoop> loops)
	{
		loops = new List<CurveLoop>();

		var document = element.Document;

		var parameter = element.get_Parameter(ToggledParameter);

		// Without this parameter no retry is possible, and the caller receives the empty list.
		if (parameter == null) return;

		// Any value of 1 becomes 2, and every other value becomes 1, so a 0 also becomes 1.
		var value = parameter.AsInteger().Equals(1) ? 2 : 1;

		using (var transaction = new Transaction(document))
		{
			transaction.Start(StringLookup.Get(1643838958));

			try
			{
				parameter.Set(value);

				document.Regenerate();

				loops = IoCContainer.ApplicationFacade.GetFloorBoundaries(element as Floor).ToList();
			}
			catch
			{
				// On failure the loops hold whatever was assigned before the exception, which is
				// the empty list unless the boundary read itself succeeded.
				return;
			}

			// The rollback undoes the parameter change, so only the loops read from the
			// regenerated state survive.
			transaction.RollBack();
		}
	}
}
