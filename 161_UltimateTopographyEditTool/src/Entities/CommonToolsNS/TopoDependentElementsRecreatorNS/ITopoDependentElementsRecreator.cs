/*
 * A single step that takes a cloned TopographySurface together with the initial one.
 */
using Autodesk.Revit.DB.Architecture;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoDependentElementsRecreatorNS
{
    internal interface ITopoDependentElementsRecreator
    {
        void Recreate(TopographySurface clonedTopo, TopographySurface iniTopo);
    }
}
