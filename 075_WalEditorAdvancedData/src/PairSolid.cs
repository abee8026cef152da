/*
 * Pairs a top and a bottom solid; GetSolids returns a new two-item list with the top solid first,
 * even if either solid is null.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace WalEditorAdvancedData
{
    internal class PairSolid
    {
        public Solid solidTop, solidBot;
        public List<Solid> GetSolids()
        {
            List<Solid> solids = new() { solidTop, solidBot };
            return solids;
        }
    }
}
