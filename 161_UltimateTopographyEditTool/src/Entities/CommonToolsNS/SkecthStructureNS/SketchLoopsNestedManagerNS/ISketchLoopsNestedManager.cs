/*
 * CreateNestedStructure takes a SketchLoop list and returns void, so it produces no new list.
 */
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchLoopsNestedManagerNS
{
    internal interface ISketchLoopsNestedManager
    {
        void CreateNestedStructure(IList<SketchLoop> sketchLoops);
    }
}
