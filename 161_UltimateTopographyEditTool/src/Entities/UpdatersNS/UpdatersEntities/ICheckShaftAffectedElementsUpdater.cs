/*
 * Single query that returns a list of ElementId values named as changed.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.UpdatersNS.UpdatersEntities
{
    internal interface ICheckShaftAffectedElementsUpdater
    {
        IList<ElementId> GetChangedIds();
    }
}
