/*
 * Applies the properties manager's current properties to a Revit Toposolid. It reads the
 * slab-shape vertex positions first. It then moves the element to the target level and height
 * offset, shifting its shape points by the opposite of the combined level and offset change. Next
 * it copies phases and misc data, recalculates minimum elevation and offset from the vertices read
 * earlier, and finally changes the element type. Helpers read the document stored by Initialise,
 * so Set must run Initialise before any of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ToposolidFinalPropertiesSetterNS
{
    internal class ToposolidFinalPropertiesSetter : IToposolidFinalPropertiesSetter
    {
        private readonly IPropertiesManager _propertiesManager;
        private readonly IToposolidElementCreator _toposolidElementCreator;
        private readonly ITopoPointsFactory _topoPointsFactory;
        /// <summary>
        /// Assigned by Initialise on each Set call and used by the private helpers;
        /// SetCurveEdgeConditions does not touch it.
        /// </summary>
        private Document _doc;
        
        public ToposolidFinalPropertiesSetter(
            IPropertiesManager propertiesManager, 
            IToposolidElementCreator toposolidElementCreator,
            ITopoPointsFactory topoPointsFactory)
        {
            _propertiesManager = propertiesManager;
            _topoPointsFactory = topoPointsFactory;
            _toposolidElementCreator = toposolidElementCreator;
        }
        
        /// <summary>
        /// A null toposolid is ignored; the order of steps matters because vertices are captured
        /// before elevation edits and the type is changed last.
        /// </summary>
        public void Set(Toposolid toposolid)
        {
            if(toposolid==null)
                return;
            
            Initialise(toposolid);
            
            var toposolidPropertiesBase=GetProperties();
            // Read before ModifyElevation, so RecalculateMinElevationAndOffset receives the
            // positions as they were before the level, offset and point shifts.
            IList<XYZ> points = GetToposolidPoints(toposolid);

            ModifyElevation(toposolid, toposolidPropertiesBase);
            SetMiscParameters(toposolidPropertiesBase, toposolid);
            
            toposolidPropertiesBase.RecalculateMinElevationAndOffset(points);
            SetType(toposolid,toposolidPropertiesBase);
        }

        /// <summary>
        /// Fetches the current properties on each call rather than reusing any cached instance.
        /// </summary>
        public void SetCurveEdgeConditions(Toposolid toposolid)
        {
            GetProperties().SetCurveEdgeCondition(toposolid);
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

        /// <summary>
        /// Example: old level at 0, target level at 10, current offset 2, target offset 3 gives
        /// levelOffset 10, actualShift 1 and finalOffset 11, so every point is elevated by -11
        /// before the level and offset parameters are written.
        /// </summary>
        private void SetLevelAndOffset(Toposolid toposolid, ToposolidPropertiesBase toposolidPropertiesBase)
        {
            double levelOffset = CalculateLevelOffset(toposolid, toposolidPropertiesBase);
            var currentShiftOffset = GetOffsetFromLevel(toposolid);
            var pointsShiftOffset = toposolidPropertiesBase.Offset;

            var actualShift = pointsShiftOffset - currentShiftOffset;
            var finalOffset = levelOffset + actualShift;
            
            _doc.Regenerate();
            // The negated total is passed so the point shift opposes the rise caused by the new
            // level and offset.
            ModifyPoints(toposolid,-finalOffset);
            SetLevelToToposolid(toposolid,toposolidPropertiesBase.LevelId);
            SetOffsetToToposolid(toposolid,pointsShiftOffset);
        }

        private void ModifyPoints(Toposolid toposolid, double finalOffset)
        {
            // If the creator does not produce a ToposolidElement, no points are moved, but the
            // level and offset are still applied by the caller.
            if (_toposolidElementCreator.Create(_doc, toposolid, true) is not ToposolidElement toposolidElement)
                return;

            toposolidElement.ElevateAllPoints(finalOffset);
        }

        /// <summary>
        /// Returns the elevation difference between the target and current level, or 0 when they
        /// are the same; an id that is not a Level counts as elevation 0.
        /// </summary>
        private double CalculateLevelOffset(Toposolid toposolid, ToposolidPropertiesBase toposolidPropertiesBase)
        {
            ElementId levelFromBase = toposolidPropertiesBase.LevelId;
            ElementId currentLevelId = GetCurrentLevelId(toposolid);

            if (levelFromBase.Equals(currentLevelId))
                return  0;

            double elevationFromBase = GetLevelElevation(levelFromBase);
            double oldLevelElevation = GetLevelElevation(currentLevelId);

            return elevationFromBase - oldLevelElevation;
        }
        
        
        
        private double GetOffsetFromLevel(Toposolid toposolid)
        {
            // A missing offset parameter is treated as zero offset.
            var parameter = toposolid.get_Parameter(BuiltInParameter.SLAB_HEIGHT_OFFSET);

            if (parameter == null)
                return 0;

            return parameter.AsDouble();
        }

        private void SetOffsetToToposolid(Toposolid toposolid, double offset)
        {
            // Differences under 0.000001 are skipped, avoiding a parameter write and document
            // regeneration.
            if(Math.Abs(toposolid.get_Parameter(BuiltInParameter.SLAB_HEIGHT_OFFSET).AsDouble()-offset)<0.000001)
                return;
            
            toposolid.get_Parameter(BuiltInParameter.SLAB_HEIGHT_OFFSET).Set(offset);
            _doc.Regenerate();
        }

        private void SetLevelToToposolid(Toposolid toposolid, ElementId newLevelId)
        {
            // Setting the same level is skipped so no regeneration occurs.
            if(toposolid.get_Parameter(BuiltInParameter.LEVEL_PARAM).AsElementId().Equals(newLevelId))
                return;

            toposolid.get_Parameter(BuiltInParameter.LEVEL_PARAM).Set(newLevelId);

            _doc.Regenerate();
        }

        private double GetLevelElevation(ElementId newLevelId)
        {
            // Uses ProjectElevation, so the difference computed from it is measured against the
            // project base point.
            if (_doc.GetElement(newLevelId) is not Level level)
                return 0;

            return level.ProjectElevation;
        }

        private ElementId GetCurrentLevelId(Toposolid toposolid)
        {
            return toposolid.get_Parameter(BuiltInParameter.LEVEL_PARAM).AsElementId();
        }

        /// <summary>
        /// Shifts every shape point by baseElevation minus the current elevation, for example base
        /// 5 and current 3.5 move a point at Z 2 to 3.5; offsets below 0.0001 are ignored.
        /// </summary>
        private void ChangePointsElevation(ToposolidPropertiesBase toposolidPropertiesBase, Toposolid toposolid)
        {
            var baseElevation = toposolidPropertiesBase.BaseElevation;
            var currentElevation = toposolidPropertiesBase.GetCurrentElevation();
            
            double pointsOffset = baseElevation - currentElevation;

            if (Math.Abs(pointsOffset) < 0.0001)
                return;

            ToposolidElement toposolidElement = (ToposolidElement) _toposolidElementCreator.Create(_doc, toposolid, true);

            List<ITopoPoint> topoPoints = toposolidElement.GetPoints()
                .Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, true)).ToList();

            List<double> zValues = topoPoints.Select(s => s.XYZPoint.Z + pointsOffset).ToList();

            toposolidElement.ChangePointsElevation(topoPoints, zValues);
        }

        private IList<XYZ> GetToposolidPoints(Toposolid toposolid)
        {
            // The editor is disposed on return; shape editing is enabled and the document
            // regenerated first when it is off, so vertices can be read.
            using var slabShapeEditor=  toposolid.GetSlabShapeEditor();

            if (!slabShapeEditor.IsEnabled)
            {
                slabShapeEditor.Enable();
                _doc.Regenerate();
            }

            return slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(s => s.Position).ToList();
        }
    }
}
