// Stand-in for the host (Revit API): a type of toposolid, with its compound structure.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class ToposolidType : HostObjAttributes
    {
        private readonly ContourSetting _contourSetting = new ContourSetting();
        public ContourSetting GetContourSetting() => _contourSetting;
        public ToposolidType() { }
        /// <summary>Stand-in only: a type whose structure is one layer of the given width.</summary>
        public ToposolidType(double width, bool variable)
        {
            var structure = CompoundStructure.CreateSimpleCompoundStructure(new List<CompoundStructureLayer> { new CompoundStructureLayer { Width = width } });
            structure.VariableLayerIndex = variable ? 0 : -1;
            SetCompoundStructure(structure);
        }
    }
}
