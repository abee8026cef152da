/*
 * Describes one requested view range change: which plan plane to edit, its level and offset, plus
 * flags and a list of associated levels.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ViewRangeControl.Entities {
    public class ViewRangeManagement {
        public double Offset = 0;
        public ElementId LevelId = ElementId.InvalidElementId;
        public PlanViewPlane PlanViewPlane = PlanViewPlane.CutPlane;
        public bool SetOffset = false;
        public List<ElementId> AssociatedLevels = new List<ElementId>();
        public bool AssociatedLevel = false;
    }
}
