/*
 * Records one end of a wall: whether a join is allowed there, its join type, and the other walls
 * meeting at that end. The constructor reads all of these once, so they do not follow later
 * changes to the wall.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

internal sealed class WallJoinInfo
{
    public Wall JoinWall;

    public int JoinIndex = -1;

    public bool IsJoinAllowed = true;

    /// <summary>
    /// Together with JoinIndex's -1, this initial value is always replaced by the constructor.
    /// </summary>
    public JoinType WallJoinType = (JoinType)(-1);

    public List<Wall> ConnectedWalls = new List<Wall>();

    public WallJoinInfo(Wall wall, int end)
    {

        Wall targetWall = wall;
        JoinWall = wall;
        JoinIndex = end;
        IsJoinAllowed = Autodesk.Revit.DB.WallUtils.IsWallJoinAllowedAtEnd(targetWall, end);
        // The location is cast to LocationCurve, and end picks which of the wall's two ends the
        // join type is read for.
        WallJoinType = (targetWall.Location as LocationCurve).get_JoinType(end);

        // Non-wall elements at the join are skipped by OfType and are dropped, along with the
        // wall itself.
        ConnectedWalls = (((targetWall.Location as LocationCurve).get_ElementsAtJoin(end)).OfType<Wall>().Where(joined => joined != null)).Where(joined => joined.Id != targetWall.Id).ToList();
    }
}
