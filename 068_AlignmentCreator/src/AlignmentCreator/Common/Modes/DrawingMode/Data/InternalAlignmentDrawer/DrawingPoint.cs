/*
 * A point placed while drawing; only the constructor that takes a position gives it a new Guid,
 * and the empty constructor leaves Guid empty.
 */
using Autodesk.Revit.DB;
using System;

namespace AlignmentCreator.Common.Modes.DrawingMode.Data.InternalAlignmentDrawer
{
    public class DrawingPoint
    {
        public DrawingPoint() { }

        public DrawingPoint(XYZ position)
        {
            Guid = Guid.NewGuid();
            Position = position;
        }

        public Guid Guid { get; set; }
        public XYZ Position { get; set; }
    }
}
