/*
 * Contract creating a 3D view in a document for the given floor ids.
 */
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Holes.Vertices
{
	public interface ISearchViewFactory
	{
		View3D Create(Document document, System.Collections.Generic.ICollection<ElementId> floors);
	}
}
