/*
 * Ties a top and a bottom solid to a sequence of walls, built either from two separate solids or
 * from a PairSolid. GetSolids returns the two solids with the top one first, and GetZeroWall
 * returns the first wall.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace WalEditorAdvancedData
{
    internal class SequenceWallData
    {
        public Solid solidTop, solidBot;
        public List<Wall> walls = new();
        public SequenceWallData(Solid solidTop, Solid solidBot, List<Wall> lstWalls)
        {
            this.solidTop = solidTop; this.solidBot = solidBot;
            this.walls = lstWalls;
        }
        public SequenceWallData(PairSolid pair, List<Wall> lstWalls)
        {
            this.solidTop = pair.solidTop; this.solidBot = pair.solidBot;
            this.walls = lstWalls;
        }
        public List<Solid> GetSolids()
        {
            List<Solid> solids= new() { solidTop, solidBot };
            return solids;
        }
        /// <summary>
        /// Indexes item zero directly, so it throws when the wall list is empty.
        /// </summary>
        public Wall GetZeroWall()
        {
            return walls[0];
        }
    }
}
