/*
 * Lowers a toposolid when target points fall below the bottom of its variable layer.
 * CheckElevation takes the document from the toposolid, reads the type held in the current
 * properties, and stops unless that type has a variable layer. If the lowest target Z is at or
 * below the layer bottom, every shape vertex is raised by the gap and the solid's offset is
 * lowered by the same amount.
 */
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElevationManagerNS
{
    internal class ToposolidElevationManager : IToposolidElevationManager
    {
        private readonly IPropertiesManager _propertiesManager;
        /// <summary>
        /// Set by Initialise at the start of each CheckElevation call; every private helper reads
        /// it, so they only work after that call.
        /// </summary>
        private Document _doc;

        public ToposolidElevationManager(IPropertiesManager propertiesManager)
        {
            _propertiesManager = propertiesManager;
        }

        /// <summary>
        /// Returns without changes for an empty point list, a missing type, a type without a
        /// variable layer, or a lowest point strictly above the layer bottom.
        /// </summary>
        public void CheckElevation(Toposolid toposolid, IList<XYZ> finPoints)
        {
            if (!finPoints.Any())
            {
                return;
            }

            Initialise(toposolid);

            var toposolidType = GetNewType();
            if (!CheckForVariableLayer(toposolidType))
            {
                return;
            }

            var minPointZ = finPoints.Min(x => x.Z);
            var bottomElevation = GetBottomElevation(toposolid, toposolidType);
            // A point exactly at the bottom elevation does not return here; it continues with a
            // difference of zero.
            if (minPointZ > bottomElevation)
            {
                return;
            }

            var diffBetweenElevations = bottomElevation - minPointZ;

            // Example: bottom 8 and lowest point 5 give a difference of 3, so vertices are raised
            // by 3 and the offset then drops by 3.
            ElevatePoints(toposolid, diffBetweenElevations);
            AddLevelOffset(toposolid, -diffBetweenElevations);
        }

        private ToposolidType? GetNewType()
        {
            return _doc.GetElement(_propertiesManager.GetCurrentProperties().TypeId) as ToposolidType;
        }

        private void ElevatePoints(Toposolid toposolid, double offset)
        {
            var baseElevation = GetBaseElevation(toposolid);

            using var slabShapeEditor = toposolid.GetSlabShapeEditor();
            foreach (var slabVertexPoint in GetSlabVertexPoint(slabShapeEditor))
            {
                // The new value subtracts level elevation plus offset from the vertex's absolute
                // Z; with Z 12, offset 3 and base 10 the vertex gets 5.
                var newZ = slabVertexPoint.Position.Z + offset - baseElevation;
                slabShapeEditor.ModifySubElement(slabVertexPoint, newZ);
            }
        }

        private double GetBaseElevation(Toposolid toposolid)
        {
            var level = _doc.GetElement(toposolid.LevelId) as Level;
            var offset = toposolid.get_Parameter(BuiltInParameter.SOLID_OFFSET).AsDouble();

            return level.ProjectElevation + offset;
        }
        
        private void AddLevelOffset(Toposolid toposolid, double additionalValue)
        {
            var l = GetOffset(toposolid) + additionalValue;
            SetOffset(toposolid, l);
            _doc.Regenerate();
        }

        private void SetOffset(Toposolid toposolid, double newOffset)
        {
            var parameter = toposolid.get_Parameter(BuiltInParameter.SOLID_OFFSET);
            if (parameter != null)
            {
                parameter.Set(newOffset);
            }

            _doc.Regenerate();
        }

        /// <summary>
        /// With level elevation 10, offset 0 and a variable layer 2 thick, the bottom is 8.
        /// </summary>
        private double GetBottomElevation(Toposolid toposolid, ToposolidType? type)
        {
            var levelElevation = GetLevelElevation(toposolid);
            var offset = GetOffset(toposolid);

            var compoundStructure = type!.GetCompoundStructure();
            var variableLayerIndex = compoundStructure.VariableLayerIndex;
            var width = compoundStructure.GetLayerWidth(variableLayerIndex);

            return levelElevation + offset - width;
        }

        /// <summary>
        /// A missing offset parameter counts as zero, so both reading and setting tolerate
        /// toposolids without it.
        /// </summary>
        private double GetOffset(Toposolid toposolid)
        {
            var parameter = toposolid.get_Parameter(BuiltInParameter.SOLID_OFFSET);
            if (parameter == null)
            {
                return 0;
            }

            return parameter.AsDouble();
        }

        private double GetLevelElevation(Toposolid toposolid)
        {
            if (_doc.GetElement(toposolid.LevelId) is not Level level)
            {
                return 0;
            }

            return level.ProjectElevation;
        }

        private IList<XYZ> GetPoints(IList<SlabShapeVertex> vertexes)
        {
            return vertexes.Select(s => s.Position).ToList();
        }

        private IList<SlabShapeVertex> GetSlabVertexPoint(SlabShapeEditor slabShapeEditor)
        {
            if (!slabShapeEditor.IsEnabled)
            {
                slabShapeEditor.Enable();
            }

            return slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList();
        }

        private void Initialise(Toposolid toposolid)
        {
            _doc = toposolid.Document;
        }


        private bool CheckForVariableLayer(ToposolidType? toposolidType)
        {
            if (toposolidType == null)
            {
                return false;
            }

            // Only a non-negative variable layer index counts; an index of -1 or below means the
            // type has no variable layer.
            return toposolidType.GetCompoundStructure().VariableLayerIndex > -1;
        }
    }
}
