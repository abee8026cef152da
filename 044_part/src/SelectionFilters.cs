/*
 * Defines two Revit selection filters used during interactive picking. One restricts elements to a
 * given id list and rejects straight vertical edges as references. The other accepts walls, and
 * above a ReentryCount threshold additionally requires WALL_CROSS_SECTION to equal 1.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

internal sealed class SelectionFilters
{
	public sealed class ElementIdSelectionFilter : ISelectionFilter
	{
		private List<ElementId> elementIds = new List<ElementId>();

		public ElementIdSelectionFilter(List<ElementId> elementIds)
		{
			this.elementIds = elementIds;
		}

		public bool AllowElement(Element element)
		{
			// An element passes only if CollectionUtil.mc accepts the list and the element's id
			// matches one of the stored ids.
			return CollectionUtil.mc(elementIds) && elementIds.Any(v => v == element.Id);
		}

		public bool AllowReference(Reference reference, XYZ xyz)
		{
			bool result;
			try
			{
				// Any exception here, such as an unresolvable reference, is caught below and
				// rejects the reference.
				GeometryObject geometryObjectFromReference = RevitSession.ActiveDocument.GetElement(reference).GetGeometryObjectFromReference(reference);
				bool flag = geometryObjectFromReference is Edge;
				if (flag)
				{
					Edge edge = geometryObjectFromReference as Edge;
					Curve val = edge.AsCurve();
					bool flag2 = val is Autodesk.Revit.DB.Line;
					if (flag2)
					{
						Autodesk.Revit.DB.Line val2 = (Autodesk.Revit.DB.Line)val;
						// A straight edge whose direction is +Z or -Z, for example a wall's
						// vertical corner line, is refused. Curved edges and non-edge geometry
						// fall through and are accepted.
						bool flag3 = val2.Direction.IsAlmostEqualTo(XYZ.BasisZ) || val2.Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate());
						if (flag3)
						{
							result = false;
							return result;
						}
					}
				}

				result = true;
			}
			catch
			{
				result = false;
			}

			return result;
		}
	}

	public sealed class WallSelectionFilter : ISelectionFilter
	{
		public bool AllowElement(Element element)
		{
			// At or below 2020 any Wall qualifies; above it the wall must also have
			// WALL_CROSS_SECTION equal to 1.
			bool flag = RevitSession.ReentryCount <= 2020;
			bool result;
			if (flag)
			{
				result = element is Wall;
			}
			else
			{
				Wall val = element as Wall;
				result = val != null && val.get_Parameter(BuiltInParameter.WALL_CROSS_SECTION).AsInteger().Equals(1);
			}

			return result;
		}

		public bool AllowReference(Reference reference, XYZ xyz)
		{
			return true;
		}
	}
}
