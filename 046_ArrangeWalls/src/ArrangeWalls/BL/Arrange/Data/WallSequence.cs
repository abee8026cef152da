using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// The chain can still be arranged: it holds walls and all are still in the document.
        /// </summary>
        public bool IsValidObject => Sequence.Count > 0 && Sequence.All(w => w.IsValidObject);
    }
}
