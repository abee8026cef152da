/*
 * Declares a point recalculation against an up vector, plus a by-ref conversion of top point pairs
 * from absolute to relative coordinates.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;

using WalEditorAdvancedData;



namespace WalEditorAdvanced.PointsWork.InterfaceRecalculator

{

    interface IRecalculator

    {

        List<XYZ> Recalculate(List<XYZ> rightPoints, XYZ up);

        void AbsoluteToRelativeCoords(XYZ up, ref List<PairLftRght> pointsTop);

    }

}
