/*
 * Adds an extension that wraps any Revit XYZ in a new iXYZ with the same coordinates, so it gains
 * the tolerance comparisons.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Microsoft.Win32;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace prjUE
{
    internal static class mOther
    {
        public static iXYZ NiX(this XYZ p)
        {
            iXYZ NiXYZ = new iXYZ(p);
            return NiXYZ;
        }
    }
}
