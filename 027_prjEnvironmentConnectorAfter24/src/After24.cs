/*
 * Decides whether Revit tools for toposolids, topography surfaces and floors should be offered for
 * a selection. The deciding rule is the element type plus whether the element's sketch contains
 * slope arrows or slope-defining lines. Each visibility check runs through HasDefineSlopeElement,
 * which finds the element's dependent Sketch and then scans that sketch's curve elements. Startup
 * work is handed to SP.SurfaceProfileStartUp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using TestExtractingScetchLines;

namespace prjEnvironmentConnectorAfter24
{
	public static class After24
	{
		public static bool NeedTopoButtonsDoVisibleInModifyPanel(Element element)
		{
			// A Toposolid must also be modifiable, while a TopographySurface needs only a
			// slope-free sketch.
			if (element is Toposolid && !HasDefineSlopeElement(element) && ((Toposolid)element).IsModifiable)
			{
				return true;
			}
			if (element is TopographySurface && !HasDefineSlopeElement(element))
			{
				return true;
			}
			return false;
		}

		public static void SurfaceProfileRunOnStartUp(UIControlledApplication uiConApp)
		{
			SP.SurfaceProfileStartUp(uiConApp);
		}

		public static bool NeedFloorToToposolidConverterDoVisible(Document doc, List<ElementId> elementIds)
		{
			// Exactly one id must be selected, so the Any below only tests that single element.
			if (elementIds.Count != 1)
			{
				return false;
			}
			// Exact type comparison means classes derived from Floor do not match.
			return elementIds.Where((ElementId x) => doc.GetElement(x).GetType() == typeof(Floor) && HasDefineSlopeElement(doc.GetElement(x)) == false).Any();
		}

		public static bool NeedMatchRefButtonDoVisibleInModifyPanel(List<Element> elements)
		{
			// True if any element in the list qualifies.
			return elements.Where((Element x) => (x.GetType() == typeof(Toposolid) || x.GetType() == typeof(TopographySurface)) && HasDefineSlopeElement(x) == false).Any();
		}

		public static bool HasDefineSlopeElement(Element element)
		{
			// A null element, an invalid element, a missing sketch or an invalid sketch all count
			// as having no slope element.
			if (element == null || !element.IsValidObject)
			{
				return false;
			}
			ElementId sketch = GetSketch(element);
			if (sketch == null)
			{
				return false;
			}
			Sketch sketch2 = element.Document.GetElement(sketch) as Sketch;
			if (sketch2 == null || !sketch2.IsValidObject)
			{
				return false;
			}
			return HasDefineSlopeElementInSketch(sketch2);
		}

		private static bool HasDefineSlopeElementInSketch(Sketch sketch)
		{
			// Resolves each sketch member id to an element and keeps only the curve elements.
			return (from x in sketch.GetAllElements().Select(new Func<ElementId, Element>(sketch.Document.GetElement))
				where x is CurveElement
				select (CurveElement)x).Any((CurveElement x) => IsSlopeArrow(x) || IsSlopedSketchLine(x));
		}

		private static bool IsSlopedSketchLine(CurveElement curveElement)
		{
			Parameter parameter = curveElement.get_Parameter(BuiltInParameter.CURVE_IS_SLOPE_DEFINING);
			// A line counts as sloped when either of its slope-defining flag parameters
			// holds 1; a missing parameter falls through to the next check.
			if (parameter == null || parameter.AsInteger() != 1)
			{
				Parameter parameter2 = curveElement.get_Parameter(BuiltInParameter.ROOF_CURVE_IS_SLOPE_DEFINING);
				if (parameter2 != null)
				{
					return parameter2.AsInteger() == 1;
				}
				return false;
			}
			return true;
		}

		private static bool IsSlopeArrow(CurveElement curveElement)
		{
			// Only the presence of the arrow-type parameter is tested; its value is not read.
			return curveElement.get_Parameter(BuiltInParameter.SKETCH_LINE_ARROW_TYPE) != null;
		}

		private static ElementId GetSketch(Element element)
		{
			// If several sketches depend on the element, only the first is examined;
			// FirstOrDefault gives null when there are none.
			return element.GetDependentElements(new ElementClassFilter(typeof(Sketch))).FirstOrDefault();
		}
	}
}
