/*
 * InsertPoints takes a UIApplication and returns a list of XYZ points.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS
{
    public interface IFamilyInserter
    {
        IList<XYZ> InsertPoints ( UIApplication uiapp);
    }
}
