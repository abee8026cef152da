/*
 * Pairs a point's 3D form with its 2D form in two fields.
 */
using Autodesk.Revit.DB;

namespace WalEditorAdvanced.PointsWork
{
    class Points3D2D
    {
        public XYZ p3D;
        public XYZ p2D;
    }
}
