/*
 * Declares one Launch call that takes a UIDocument.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.PointsAdderNS.ImportListPointsAdderNS
{
    interface IImportListPointsAdder
    {
        void Launch(UIDocument uidoc);
    }
}
