/*
 * Has two void calls, Set and SetCurveEdgeConditions, and each takes one Toposolid.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ToposolidFinalPropertiesSetterNS
{
    internal interface IToposolidFinalPropertiesSetter
    {
        void Set ( Toposolid toposolid );
        void SetCurveEdgeConditions ( Toposolid toposolid );
    }
}
