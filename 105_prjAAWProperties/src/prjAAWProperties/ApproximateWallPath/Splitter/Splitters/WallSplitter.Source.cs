using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace prjAAWProperties.ApproximateWallPath.Splitter.Splitters
{
  public partial class WallSplitter
  {
    /// <summary>
    /// One chain of walls: the first wall gives the type, level, width, location line and the base
    /// and top that every new wall takes; the path is the walls' location curves, moved to the
    /// location line. The schemas of the in-place edit voids (EditWallOutlineSchemaGuid,
    /// BottomEditWallVoidSchemaGuid) belong to a wall editing tool that no part holds: they stay
    /// empty, so no voids are read.
    /// </summary>
    public WallSplitter(List<Wall> walls, double minHordLength) : base(walls.Cast<Element>().ToList())
    {
      _doc = walls.First().Document;
      _sourceWalls = walls;
      _sourceWall = walls.First();
      _minHordeLength = minHordLength;
      _sourceWidth = _sourceWall.Width;
      _wallExtensionType = (WallLocationLine)(_sourceWall.get_Parameter(BuiltInParameter.WALL_KEY_REF_PARAM)?.AsInteger() ?? 0);
      // The helpers' names are swapped: GetWallTopElevation gives the base, GetWallTopHeight the top.
      heightOffsetOnTop = _sourceWall.GetWallTopElevation();
      heightOffsetOnDown = _sourceWall.GetWallTopHeight();
      CalculateOffset();
      _curves = walls.Select(GetSourceCurve).ToList();
      NewWalls = new List<Wall>();
      BottomEditWallInPlaceVoids = new List<FamilyInstance>();
      TopEditWallInPlaceVoids = new List<FamilyInstance>();
      tops = new List<(ShellLayerType, Face, ElementId)>();
      GetEditWallInPlaceVoids(walls);
    }

    /// <summary>
    /// A chain is split only when its path was read.
    /// </summary>
    public bool IsValid => _curves.Count > 0;
  }
}
