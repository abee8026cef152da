/*
 * Revit pick filter that accepts topography surfaces, floors and roofs. When the host Revit
 * version is 2024 or later it also accepts elements by runtime type name, and every reference is
 * accepted.
 */
#region Usings

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;

#endregion

namespace DorleLin.Common
{
    public class TopoElementSelectionFilter : ISelectionFilter
    {
        private int _version = 2023;

        public TopoElementSelectionFilter(Document doc)
        {
            // int.Parse throws if the version string is not numeric.
            _version = int.Parse( doc.Application.VersionNumber );
        }

        bool ISelectionFilter.AllowElement( Element elem )
        {
            bool allow = elem is TopographySurface || elem is Floor || elem is RoofBase || elem is FootPrintRoof;
            if (allow == false && _version >= 2024)
            {
                allow = elem.GetType().Name.Equals( "RoofBase" );
            }
            return allow;
        }

        bool ISelectionFilter.AllowReference( Reference reference, XYZ position )
        {
            return true;
        }
    }
}
