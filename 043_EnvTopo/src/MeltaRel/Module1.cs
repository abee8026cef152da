/*
 * Declares an internal class holding a single private static method whose body is empty.
 */
using System.Windows.Forms;
using RTree;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.DB.Structure;

namespace MeltaRel
{
    internal class Module1
    {
        private static void ex()
        {
        }
    }
}
