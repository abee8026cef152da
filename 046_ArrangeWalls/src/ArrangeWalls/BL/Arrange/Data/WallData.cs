/*
 * Plain data holder for one wall's curve, type, level, height, offset and flags, each instance
 * getting a new random Guid when constructed.
 */
using System;
using Autodesk.Revit.DB;

namespace ArrangeWalls.BL.Arrange.Data
{
    public class WallData
    {
        public Guid Guid;
        public double Height = 0;
        public double Offset = 0;
        public Curve LocationCurve;
        public ElementId WallTypeId;
        public ElementId LevelId;
        public bool Flipped = false;
        public bool Structural = false;

        public WallData() {
            Guid = Guid.NewGuid();
        }
    }
}
