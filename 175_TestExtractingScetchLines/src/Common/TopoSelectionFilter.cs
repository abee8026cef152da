/*
 * Selection filter that lets the user pick only TopographySurface or Toposolid elements.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;

namespace TestExtractingScetchLines.Common
{
    internal class TopoSelectionFilter : ISelectionFilter
    {
        private readonly ElementMulticlassFilter _filter;

        public TopoSelectionFilter()
        {

            // The multiclass filter passes an element that is of either class.
            _filter = new ElementMulticlassFilter(new List<System.Type>(){typeof(TopographySurface),
            typeof(Toposolid)});
        }

        public bool AllowElement(Element elem)
        {
            return _filter.PassesFilter(elem);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Any reference on an element that passed AllowElement is accepted.
            return true;
        }
    }
}
