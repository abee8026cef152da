using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ArrangeWalls.BL.Arrange.Data
{
    /// <summary>
    /// Sequence is the ordered chain. WallGroupsByPrimitives holds the line, arc or ellipse groups
    /// it came from.
    /// </summary>
    public class WallSequence
    {
        public List<List<Wall>> WallGroupsByPrimitives = new List<List<Wall>>();
        public List<Wall> Sequence = new List<Wall>();
    }
}
