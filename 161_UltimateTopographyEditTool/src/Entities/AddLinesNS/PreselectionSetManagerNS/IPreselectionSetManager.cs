/*
 * Declares Init and a lookup from a Reference to its prehighlight set, given as reference lists.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.PreselectionSetManagerNS
{
    internal interface IPreselectionSetManager
    {
        IList<List<Reference>> GetPrehighlightSet(Reference reference);
        void Init();
    }
}
