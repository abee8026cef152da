// Stand-in for the host (Revit API): the layers of a host type; its width is their sum.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CompoundStructure
    {
        private List<CompoundStructureLayer> _layers = new List<CompoundStructureLayer>();

        internal CompoundStructure Copy() => new CompoundStructure { _layers = _layers.Select(l => new CompoundStructureLayer(l.Width, l.Function, l.MaterialId)).ToList(), EndCap = EndCap, StructuralMaterialIndex = StructuralMaterialIndex, VariableLayerIndex = VariableLayerIndex };

        public static CompoundStructure CreateSimpleCompoundStructure(IList<CompoundStructureLayer> layers) => new CompoundStructure { _layers = layers.ToList() };

        public static CompoundStructure CreateSingleLayerCompoundStructure(MaterialFunctionAssignment layerFunction, double width, ElementId materialId) =>
            CreateSimpleCompoundStructure(new List<CompoundStructureLayer> { new CompoundStructureLayer(width, layerFunction, materialId) });

        public EndCapCondition EndCap { get; set; }

        /// <summary>The first core layer: the structural layer when one is set, else the first layer.</summary>
        public int GetFirstCoreLayerIndex() => StructuralMaterialIndex >= 0 ? StructuralMaterialIndex : 0;

        /// <summary>The last core layer: the structural layer when one is set, else the last layer.</summary>
        public int GetLastCoreLayerIndex() => StructuralMaterialIndex >= 0 ? StructuralMaterialIndex : _layers.Count - 1;

        /// <summary>The layers in order; each layer's id is its place in the structure.</summary>
        public IList<CompoundStructureLayer> GetLayers()
        {
            for (var i = 0; i < _layers.Count; i++) _layers[i].LayerId = i;
            return _layers.ToList();
        }

        public double GetLayerWidth(int layerIdx) => _layers[layerIdx].Width;

        public ElementId GetMaterialId(int layerIdx) => _layers[layerIdx].MaterialId;

        /// <summary>1/32 inch, in feet.</summary>
        public static double GetMinimumLayerThickness() => 1.0 / 384;

        public double GetWidth() => _layers.Sum(l => l.Width);

        public bool IsEqual(CompoundStructure otherStructure) =>
            otherStructure != null && VariableLayerIndex == otherStructure.VariableLayerIndex && _layers.Count == otherStructure._layers.Count &&
            _layers.Zip(otherStructure._layers, (a, b) => System.Math.Abs(a.Width - b.Width) < 1e-9 && a.Function == b.Function && a.MaterialId == b.MaterialId).All(x => x);

        public int LayerCount => _layers.Count;

        public void SetLayerWidth(int layerIdx, double width) => _layers[layerIdx].Width = width;

        public void SetMaterialId(int layerIdx, ElementId materialId) => _layers[layerIdx].MaterialId = materialId;

        public int StructuralMaterialIndex { get; set; } = -1;

        public int VariableLayerIndex { get; set; } = -1;
    }
}
