/*
 * Holds walls, each paired with its own list of family instances, for CuttingManager to collect.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace WalEditorAdvancedData
{
    public class Cutting
    {
        public List<(Wall wall, List<FamilyInstance> fis)> wallAndFis =new();
    }
}
