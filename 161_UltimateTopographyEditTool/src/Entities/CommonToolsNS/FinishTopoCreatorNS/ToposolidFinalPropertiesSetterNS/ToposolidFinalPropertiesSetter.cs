/*
 * Applies the current topography settings to a finished Toposolid. Set reads the active properties
 * object from the properties manager and lets it recompute minimum elevation and offset from the
 * slab shape vertices. It then changes the type, phases and miscellaneous data, and finally moves
 * the element to the target level and height offset. That vertical move is counteracted by
 * shifting every shape point by the negative of the combined level and offset change. Set must run
 * first because it stores the document that the helpers use for regeneration and element creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ToposolidFinalPropertiesSetterNS
{
    internal class ToposolidFinalPropertiesSetter: IToposolidFinalPropertiesSetter
    {
        private readonly IPropertiesManager _propertiesManager;
        private readonly IToposolidElementCreator _toposolidElementCreator;
        private readonly ITopoPointsFactory _topoPointsFactory;
        /// <summary>
        /// Document of the toposolid last passed to Set, assigned in Initialise and read by every
        /// helper that regenerates or wraps the element.
        /// </summary>
        private Document _doc;

        public ToposolidFinalPropertiesSetter(IPropertiesManager propertiesManager,
            IToposolidElementCreator toposolidElementCreator, ITopoPointsFactory topoPointsFactory)
        {
            _propertiesManager = propertiesManager;
            _toposolidElementCreator = toposolidElementCreator;
            _topoPointsFactory = topoPointsFactory;
        }

        public void Set(Toposolid toposolid)
        {
            // A null toposolid is ignored rather than raising.
            if(toposolid == null)
                return;
            Initialise(toposolid);
            var properties = GetProperties();
            // Vertices are read before any change, so the recalculation sees the shape as it
            // stands.
            var toposolidPoints = GetToposolidPoints(toposolid);
            // Runs before SetLevelAndOffset, so the Offset read there is the recalculated value.
            properties.RecalculateMinElevationAndOffset(toposolidPoints);
            SetType(toposolid, properties);
            SetMiscParameters(properties, toposolid);
            ModifyElevation(toposolid, properties);
        }

        /// <summary>
        /// Uses only the properties manager and not the stored document, so it does not depend on a
        /// prior call to Set.
        /// </summary>
        public void SetCurveEdgeConditions(Toposolid toposolid)
        {
            var properties = GetProperties();
            properties.SetCurveEdgeCondition(toposolid);
        }

        private void Initialise(Toposolid toposolid)
        {
            _doc = toposolid.Document;
        }

        private void SetMiscParameters(ToposolidPropertiesBase toposolidPropertiesBase, Toposolid toposolid)
        {
            toposolidPropertiesBase.SetPhases(toposolid);
            toposolidPropertiesBase.SetMiscData(toposolid);
        }

        private void SetType(Toposolid toposolid, ToposolidPropertiesBase toposolidPropertiesBase)
        {
            toposolid.ChangeTypeId(toposolidPropertiesBase.TypeId);
        }

        private ToposolidPropertiesBase GetProperties()
        {
            return _propertiesManager.GetCurrentProperties();
        }

        private void ModifyElevation(Toposolid toposolid, ToposolidPropertiesBase toposolidPropertiesBase)
        {
            SetLevelAndOffset(toposolid, toposolidPropertiesBase);
        }

        private void SetLevelAndOffset(Toposolid toposolid, ToposolidPropertiesBase toposolidPropertiesBase)
        {
            // Example: the level moves from elevation 0 to 3, the current offset is 1 and the
            // target offset is 2. That gives levelOffset 3, elevationOffsetFromLevel 1 and
            // finalOffset 4, so the points are lowered by 4 and the offset is then set to 2.
            var levelOffset = CalculateLevelOffset(toposolid, toposolidPropertiesBase);
            var offsetFromLevel = GetOffsetFromLevel(toposolid);
            var elevation = toposolidPropertiesBase.Offset;
            var elevationOffsetFromLevel = elevation - offsetFromLevel;
            var finalOffset = levelOffset + elevationOffsetFromLevel;
            SetLevelToToposolid(toposolid, toposolidPropertiesBase.LevelId);
            // Points are shifted after the level change and before the offset is written.
            ModifyPoints(toposolid, -finalOffset);
            SetOffsetToToposolid(toposolid, elevation);
            _doc.Regenerate();
        }

        private void ModifyPoints(Toposolid toposolid, double finalOffset)
        {
            // If the creator yields no ToposolidElement, the points stay put, but the level and
            // offset are still written by the caller.
            if (_toposolidElementCreator.Create(_doc, toposolid, true) is not ToposolidElement toposolidElement)
                return;
            toposolidElement.ElevateAllPoints(finalOffset);
        }

        private double CalculateLevelOffset(Toposolid toposolid, ToposolidPropertiesBase toposolidPropertiesBase)
        {
            var newLevelId = toposolidPropertiesBase.LevelId;
            var currentLevelId = GetCurrentLevelId(toposolid);
            // The same level means no shift, and no elevations are looked up.
            if(newLevelId.Equals(currentLevelId))
                return 0;
            var newLevelElevation = GetLevelElevation(newLevelId);
            var currentLevelElevation = GetLevelElevation(currentLevelId);
            return newLevelElevation - currentLevelElevation;
        }

        private double GetOffsetFromLevel(Toposolid toposolid)
        {
            var offsetParameter = toposolid.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM);
            // A missing offset parameter counts as zero.
            if (offsetParameter == null)
                return 0;
            return offsetParameter.AsDouble();
        }

        private void SetOffsetToToposolid(Toposolid toposolid, double offset)
        {
            // Writes and regenerates only when the offset differs by at least 0.1 mm, converted to
            // internal units.
            if (Math.Abs(toposolid.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM).AsDouble() - offset) < UnitUtils.ConvertToInternalUnits(0.1, UnitTypeId.Millimeters))
                return;
            toposolid.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM).Set(offset);
            _doc.Regenerate();
        }

        private void SetLevelToToposolid(Toposolid toposolid, ElementId newLevelId)
        {
            // Skips the write and regeneration when the level already matches.
            if (toposolid.get_Parameter(BuiltInParameter.SCHEDULE_LEVEL_PARAM).AsElementId().Equals(newLevelId))
                return;
            toposolid.get_Parameter(BuiltInParameter.SCHEDULE_LEVEL_PARAM).Set(newLevelId);
            _doc.Regenerate();
        }

        private double GetLevelElevation(ElementId newLevelId)
        {
            // An id that does not resolve to a Level counts as elevation 0. Otherwise the level's
            // ProjectElevation is used.
            if(_doc.GetElement(newLevelId) is not Level level)
                return 0;
            return level.ProjectElevation;
        }

        private ElementId GetCurrentLevelId(Toposolid toposolid)
        {
            return toposolid.get_Parameter(BuiltInParameter.SCHEDULE_LEVEL_PARAM).AsElementId();
        }

        private void ChangePointsElevation(ToposolidPropertiesBase toposolidPropertiesBase, Toposolid toposolid)
        {
            var baseElevation = toposolidPropertiesBase.BaseElevation;
            var currentElevation = toposolidPropertiesBase.GetCurrentElevation();
            var pointsOffset = baseElevation - currentElevation;
            if(Math.Abs(pointsOffset) < UnitUtils.ConvertToInternalUnits(0.1, UnitTypeId.Millimeters))
                return;
            var topoElement = _toposolidElementCreator.Create(_doc, toposolid, true);
            var points = topoElement.GetPoints()
                .Select(s => _topoPointsFactory.GetTopoPoint(_doc, s)).ToList();
            var offsets = points.Select(s => s.XYZPoint.Z + pointsOffset).ToList();
            topoElement.ChangePointsElevation(points, offsets);
        }

        private IList<XYZ> GetToposolidPoints(Toposolid toposolid)
        {
            // The editor is disposed when the method exits. Shape editing is switched on if it was
            // off, and the document is regenerated before the vertices are read. This leaves shape
            // editing enabled on the toposolid.
            using var editor = toposolid.GetSlabShapeEditor();
            if (!editor.IsEnabled)
            {
                editor.Enable();
                _doc.Regenerate();
            }
            return editor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(s => s.Position).ToList();
        }
    }
}
