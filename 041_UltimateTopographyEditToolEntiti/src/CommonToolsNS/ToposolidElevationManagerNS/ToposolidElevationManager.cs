/*
 * Lowers a toposolid so that its bottom, which is the level elevation plus the height offset minus
 * the variable layer width, is not above the lowest given point. When the lowest point lies at or
 * below that bottom, the offset is reduced by the gap. The slab shape vertices are then moved so
 * that they follow the new offset. Types without a variable layer, or a current type id that does
 * not resolve to a ToposolidType, leave the toposolid unchanged.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElevationManagerNS
{
    internal class ToposolidElevationManager : IToposolidElevationManager
    {
        private readonly IPropertiesManager _propertiesManager;
        private Document _doc;

        public ToposolidElevationManager(IPropertiesManager propertiesManager)
        {
            _propertiesManager = propertiesManager;
        }

        /// <summary>
        /// Example: level 0, offset 10 and a variable layer 3 thick give a bottom of 7. With a
        /// lowest point at 5 the bias is 2, so the offset becomes 8. Each vertex is then set to Z +
        /// 2 - 8.
        /// </summary>
        public void CheckElevation(Toposolid toposolid, IList<XYZ> finPoints)
        {
            if (!finPoints.Any())
                return;

            Initialise(toposolid);
            var type = GetNewType();
            if (!CheckForVariableLayer(type))
                return;

            var minElevationFinPoints = finPoints.Min(x => x.Z);
            var bottomElevation = GetBottomElevation(toposolid, type);
            // A point exactly on the bottom passes this check, gives a bias of 0, and still
            // rewrites the vertices.
            if (minElevationFinPoints > bottomElevation)
                return;

            var bias = bottomElevation - minElevationFinPoints;
            // Must run before ElevatePoints, because ElevatePoints reads the offset and needs the
            // value that this call has already lowered and regenerated.
            AddLevelOffset(toposolid, -bias);
            ElevatePoints(toposolid, bias);
        }

        /// <summary>
        /// The type comes from the current properties, not from the toposolid's own type.
        /// </summary>
        private ToposolidType GetNewType() => _doc.GetElement(_propertiesManager.GetCurrentProperties().TypeId) as ToposolidType;

        private void ElevatePoints(Toposolid toposolid, double offset)
        {
            var minElevPoint = GetBaseElevation(toposolid);
            using var slabShapeEditor = toposolid.GetSlabShapeEditor();

            foreach (var v in GetSlabVertexPoint(slabShapeEditor))
            {
                var elevationPointToAdd =
                    v.Position.Z + offset - minElevPoint;
                slabShapeEditor.ModifySubElement(v, elevationPointToAdd);
            }
        }

        /// <summary>
        /// Unlike GetLevelElevation, this reads the level and the parameter without any fallback
        /// value.
        /// </summary>
        private double GetBaseElevation(Toposolid toposolid)
        {
            var elevationLevel = (_doc.GetElement(toposolid.LevelId) as Level).ProjectElevation;
            var currentOffsetFromLevel = toposolid.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).AsDouble();
            return elevationLevel + currentOffsetFromLevel;
        }

        /// <summary>
        /// SetOffset already regenerates, so this call regenerates the document a second time.
        /// </summary>
        private void AddLevelOffset(Toposolid toposolid, double additionalValue)
        {
            double newValue = GetOffset(toposolid) + additionalValue;

            SetOffset(toposolid, newValue);
            _doc.Regenerate();
        }

        /// <summary>
        /// A missing offset parameter leaves the toposolid unchanged, and no error is raised.
        /// </summary>
        private void SetOffset(Toposolid toposolid, double newOffset)
        {
            var offsetParameter = toposolid.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
            if (offsetParameter is null)
                return;

            offsetParameter.Set(newOffset);
            _doc.Regenerate();
        }

        /// <summary>
        /// Both the level elevation and the offset fall back to 0 when they are missing, so the
        /// bottom can still be computed.
        /// </summary>
        private double GetBottomElevation(Toposolid toposolid, ToposolidType type)
        {
            var levelElevation = GetLevelElevation(toposolid);
            var offset = GetOffset(toposolid);
            var typeCompoundStructure = type.GetCompoundStructure();
            var index = typeCompoundStructure.VariableLayerIndex;
            var typeWidth = typeCompoundStructure.GetLayerWidth(index);
            var bottomElevation = levelElevation + offset - typeWidth;

            return bottomElevation;
        }

        private double GetOffset(Toposolid toposolid)
        {
            var parameterHeightOffset = toposolid.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
            if (parameterHeightOffset is null)
                return .0;

            return parameterHeightOffset.AsDouble();
        }

        private double GetLevelElevation(Toposolid toposolid)
        {
            if (_doc.GetElement(toposolid.LevelId)is not Level level)
                return .0;

            return level.ProjectElevation;
        }

        private IList<XYZ> GetPoints(IList<SlabShapeVertex> vertexes) => vertexes.Select(s => s.Position).ToList();
        /// <summary>
        /// The editor is enabled first when needed, so that the toposolid's shape can be edited
        /// through its vertices.
        /// </summary>
        private IList<SlabShapeVertex> GetSlabVertexPoint(SlabShapeEditor slabShapeEditor)
        {
            if(!slabShapeEditor.IsEnabled)
                slabShapeEditor.Enable();
            return slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList();
        }

        private void Initialise(Toposolid toposolid)
        {
            _doc = toposolid.Document;
        }

        /// <summary>
        /// A null type, or a VariableLayerIndex of -1, means there is no variable layer to measure.
        /// </summary>
        private bool CheckForVariableLayer(ToposolidType toposolidType)
        {
            if (toposolidType is null)
                return false;

            return toposolidType.GetCompoundStructure().VariableLayerIndex > -1;
        }
    }
}
