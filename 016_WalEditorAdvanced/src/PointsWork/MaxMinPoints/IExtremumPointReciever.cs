/*
 * Declares one query that returns an extremum value from wall data and an offset.
 */
using Autodesk.Revit.DB;


using WalEditorAdvanced.Enums;

using WalEditorAdvancedData;



namespace WalEditorAdvanced.PointsWork.MaxMinPoints

{
    interface IExtremumPointReciever

    {

        double GetExtremumPoint(WallData wallData, double offset);



    }

}
