// Stand-in for the host (Revit API): the layers of a host type; its width is their sum.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class CompoundStructure
    {
        private readonly List<CompoundStructureLayer> _layers;
        private CompoundStructure(IList<CompoundStructureLayer> layers)
        {
            _layers = layers.ToList();
        }
        public static CompoundStructure CreateSimpleCompoundStructure(IList<CompoundStructureLayer> layers) => new CompoundStructure(layers);
        public EndCapCondition EndCap { get; set; }
        /// <summary>The first core layer: the structural layer when one is set, else the first layer.</summary>
        public int GetFirstCoreLayerIndex() => StructuralMaterialIndex >= 0 ? StructuralMaterialIndex : 0;
        /// <summary>The last core layer: the structural layer when one is set, else the last layer.</summary>
        public int GetLastCoreLayerIndex() => StructuralMaterialIndex >= 0 ? StructuralMaterialIndex : _layers.Count - 1;
        public double GetLayerWidth(int layerIdx) => _layers[layerIdx].Width;
        public IList<CompoundStructureLayer> GetLayers() => _layers.ToList();
        public double GetWidth() => _layers.Sum(l => l.Width);
        public void SetLayerWidth(int layerIdx, double width) => _layers[layerIdx].Width = width;
        public int StructuralMaterialIndex { get; set; } = -1;
        public int VariableLayerIndex { get; set; } = -1;
    }
}
