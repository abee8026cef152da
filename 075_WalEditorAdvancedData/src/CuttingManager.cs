/*
 * Collects Cutting objects in a list, and GetWalls flattens every wall of all of them into one
 * list, in insertion order and keeping duplicates.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace WalEditorAdvancedData
{
    internal class CuttingManager
    {
        public  List<Cutting> listCutting = new();

        public void Add(Cutting c)
        {
            listCutting.Add(c);
        }

        internal List<Wall> GetWalls()
        {
            return listCutting
                .SelectMany(x => x.wallAndFis)
                .Select(x => x.wall)
                .ToList();
        }
    }
}
