/*
 * Extension helpers for Revit geometry, walls and views. The point helpers build a Point or
 * replace an XYZ's Z. The wall helpers read level and offset parameters to get base and top
 * elevations. RemoveClosePoints thins a closed loop of points. The view helpers decide whether a
 * view qualifies and, when the active view does not, switch to an open qualifying view or else to
 * a document view chosen by type priority.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace prjAAWProperties; // the wall path tool's own view helpers: 195 holds global extensions of the same names (WithZ, ToPoint)

internal static class ViewHelpers
{
  /// <summary>
  /// View types that count as usable; every other type is rejected, as are templates and invalid
  /// views.
  /// </summary>
  private static readonly HashSet<ViewType> _supportedViewTypes = new HashSet<ViewType>
    {
      ViewType.ThreeD,
      ViewType.FloorPlan,
      ViewType.Section,
      ViewType.CeilingPlan,
      ViewType.AreaPlan,
      ViewType.Elevation,
      ViewType.Legend,
      ViewType.DraftingView,
      ViewType.EngineeringPlan,
      ViewType.Detail,
      ViewType.Walkthrough
    };

  /// <summary>
  /// Each type's priority is its position in the set's enumeration, and FindPreferredView sorts
  /// ascending by this value.
  /// </summary>
  private static readonly Dictionary<ViewType, int> _viewTypePriorities =
    _supportedViewTypes.Select((t, i) => new {t, i}).ToDictionary(x => x.t, x => x.i);

  public static Point ToPoint(this XYZ v)
  {
    return Point.Create(v);
  }

  public static XYZ WithZ(this XYZ v, double z)
  {
    return new XYZ(v.X, v.Y, z);
  }

  /// <summary>
  /// Adds the wall's base offset to the project elevation of its base-constraint level, so a level
  /// at 10 with an offset of 2 gives 12.
  /// </summary>
  public static double GetWallTopElevation(this Wall wall)
  {
    var idLevel = wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId();
    var level = wall.Document.GetElement(idLevel) as Level;
    var levelElevation = level.ProjectElevation;
    var heightToLevel = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
    var elevation = levelElevation + heightToLevel;
    return elevation;
  }

  /// <summary>
  /// Uses only the unconnected height parameter, so a base of 12 and a height of 9 gives 21.
  /// </summary>
  public static double GetWallTopHeight(this Wall wall)
  {
    var elevation = wall.GetWallTopElevation();
    var unconnectedHeight = wall
      .get_Parameter(BuiltInParameter
        .WALL_USER_HEIGHT_PARAM)
      .AsDouble();
    var top = elevation + unconnectedHeight;
    return top;
  }

  /// <summary>
  /// Treats the points as a closed loop, comparing each point with the next and the last with the
  /// first. When a gap is under minLength, the next point is dropped. For (0,0,0), (0.001,0,0) and
  /// (1,0,0) with minLength 0.01, the middle point goes and the first and last remain.
  /// </summary>
  public static List<XYZ> RemoveClosePoints(this IEnumerable<XYZ> xyzs, double minLength)
  {
    var pts = xyzs.ToList();
    int i = 0;
    while (i < pts.Count)
    {
      var endIndex = i.Equals(pts.Count - 1) ? 0 : i + 1;
      var length = pts[i].DistanceTo(pts[endIndex]);

      if (length >= minLength)
      {
        i++;
        continue;
      }

      // i does not advance here, so the same point is checked again against its new neighbour.
      pts.RemoveAt(endIndex);
    }

    return pts;
  }

  public static bool IsSupportedView(this View v)
  {
    if (v?.IsValidObject != true || v.IsTemplate) return false;
    if (v.IsTemplate) return false;

    return _supportedViewTypes.Contains(v.ViewType);
  }

  public static View FindPreferredView(this UIDocument uiDoc)
  {
    View view;
    if (uiDoc?.IsValidObject != true)
      return null;

    view = uiDoc.GetOpenUIViews()
      .Select(uv => uv.ViewId)
      .Select(id => uiDoc.Document.GetElement(id))
      .OfType<View>()
      .Where(v => v.IsSupportedView())
      .FirstOrDefault();

    // When no open view qualifies, every qualifying view in the document is considered, lowest
    // priority value first.
    if (view == null)
    {
      var views = new FilteredElementCollector(uiDoc.Document)
        .OfClass(typeof(View))
        .Cast<View>()
        .Where(IsSupportedView)
        .OrderBy(v => _viewTypePriorities[v.ViewType]);
      view = views.FirstOrDefault();
    }

    return view;
  }

  public static void ActivateSupportedView(this UIDocument uiDoc)
  {
    try
    {
      if (uiDoc?.IsValidObject != true)
        return;

      // Switches only when the active graphical view is missing or unsupported; any exception from
      // the switch is swallowed.
      if (uiDoc.ActiveGraphicalView?.IsSupportedView() != true)
        uiDoc.ActiveView = uiDoc.FindPreferredView();
    }
    catch (Exception ex)
    {
    }
  }
}
