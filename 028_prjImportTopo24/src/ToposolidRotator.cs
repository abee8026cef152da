/*
 * Rotates one element by the given angle about a vertical axis through the model origin, inside a
 * VTransaction that is passed the useTransaction flag.
 */
using Autodesk.Revit.DB;

namespace prjImportTopo24

{
    public static class ToposolidRotator
    {
        public static void Run(
            Autodesk.Revit.DB.Document doc,
            Autodesk.Revit.DB.ElementId elementId,
            double angle,
            bool useTransaction = true)
        {

            // Only this line's position and upward direction define the axis.
            var axis = Autodesk.Revit.DB.Line.CreateBound(
                XYZ.Zero, XYZ.Zero + new XYZ(0, 0, 10));

            var trans = new VTransaction(doc, "rotate", useTransaction);
            trans.Start();

            Autodesk.Revit.DB.ElementTransformUtils.RotateElement(doc, elementId, axis, angle);

            trans.Commit();
        }
    }
}
