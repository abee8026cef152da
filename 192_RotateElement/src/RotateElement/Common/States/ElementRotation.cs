/*
 * Records one family instance together with the axis and angle of its rotation; the angle starts
 * at zero.
 */
using Autodesk.Revit.DB;

namespace RotateElement.Common.States
{
    public class ElementRotation
    {
        public FamilyInstance FamilyInstance;
        public Line Axis;
        public double Angle = 0;

        public ElementRotation(FamilyInstance familyInstance) => FamilyInstance = familyInstance;
    }
}
