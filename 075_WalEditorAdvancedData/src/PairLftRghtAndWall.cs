/*
 * Extends the four-list point pair with the walls it belongs to. The constructor stores the wall
 * list it is given in place of the default empty one.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace WalEditorAdvancedData
{
    internal class PairLftRghtAndWall:PairLftRght
    {
        public List<Wall> walls=new();

        public PairLftRghtAndWall(List<XYZ> lstLftTop, List<XYZ> lstRghtTop, List<XYZ> lstLftBot, List<XYZ> lstRghtBot, List<Wall> walls) : base(lstLftTop, lstRghtTop, lstLftBot, lstRghtBot) 
        {
            this.walls = walls;
        }
    }
}
