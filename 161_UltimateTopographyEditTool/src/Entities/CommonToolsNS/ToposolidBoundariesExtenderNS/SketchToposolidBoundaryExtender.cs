/*
 * Extends a copy of the current sketch loop toward points that lie outside it. Extend works
 * through the points in list order. Each point is raised to the sketch level and tested against
 * the copied loop, and points already inside are skipped. For a point outside, ExtendSketch builds
 * a rectangle tree over the loop curves, finds loop points visible from that point, and turns them
 * into visible contours. Those contours are cut to maxDistance and handed to the uniter together
 * with the document. SetSketchManager must be called before Extend, since Extend reads the loop
 * through that manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleRegionFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisibleContoursCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleContourUniterNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidBoundariesExtenderNS;

/// <summary>
/// Раширяет границы Эскиза под Топоповерхность.
/// </summary>
/// <see cref="IToposolidBoundariesExtender" />
internal class SketchToposolidBoundaryExtender :IToposolidBoundariesExtender
{
    /// <summary>
    /// Replaced on every Extend call by Initialise and then used by ExtendSketch for the visibility
    /// search and the uniting step.
    /// </summary>
    private Document _doc;
    /// <summary>
    /// Assigned only through SetSketchManager, with no default, so Extend depends on it having been
    /// set first.
    /// </summary>
    private ISketchManager _sketchManager;
    private readonly IRectangleCreator _rectangleCreator;
    private readonly IVisiblePointsDefiner _visiblePointsDefiner;
    private readonly IVisibleContoursDefiner _visibleContoursDefiner;
    private readonly IVisibleContourUniter _visibleContourUniter;
    public SketchToposolidBoundaryExtender(
        IRectangleCreator rectangleCreator,
        IVisiblePointsDefiner visiblePointsDefiner,
        IVisibleContoursDefiner visibleContoursDefiner,
        IVisibleContourUniter visibleContourUniter)
    {
        _rectangleCreator = rectangleCreator;
        _visiblePointsDefiner = visiblePointsDefiner;
        _visibleContoursDefiner = visibleContoursDefiner;
        _visibleContourUniter = visibleContourUniter;
    }
    /// <summary>
    /// The manager's loop is copied, and the copy is tested and returned.
    /// </summary>
    public SketchLoop Extend(Document doc, IList<XYZ> points, double maxDistance)
    {
        Initialise(doc);
        var copiedLoop = _sketchManager.GetLoop().Copy();
        foreach (var point in points)
        {
            // The point is moved to the sketch level first, so the inside test and the visibility
            // search work at the loop's level.
            var sketchPoint = _sketchManager.ElevatePointToSketchLevel(point);
            if (copiedLoop.IsPointInside(sketchPoint))
                continue;
            ExtendSketch(copiedLoop, sketchPoint, maxDistance);
        }

        return copiedLoop;
    }
    public void SetSketchManager(ISketchManager sketchManager)
    {
        _sketchManager = sketchManager;
    }
    private void ExtendSketch(
        SketchLoop sketchLoop,
        XYZ sketchPoint,
        double maxDistance)
    {
        // These loop points are the candidates the visibility search checks from the outside
        // point, using the rectangle tree built from the curves.
        var loopPoints = sketchLoop.GetPreliminaryPoints();

        // Получить кривые
        var loopCurves = sketchLoop.GetCurves();
        // Получить зону точек видимых через кривые
        var rTree = _rectangleCreator.GetTree(loopCurves);
        // Получить точки видимости точек замкнутой полилинии. Ищет точки видимости через кривые
        var visiblePoints = _visiblePointsDefiner.Get(_doc, loopPoints, rTree, sketchPoint);
        // Получить видимые контуры
        var visibleContours = GetVisibleContours(visiblePoints, sketchPoint);
        // Only contours trimmed to maxDistance reach the uniter, and this list may be empty.
        var strictedByDistanceContours = StrictVisibleContoursByDistance(visibleContours, maxDistance);
        _visibleContourUniter.Unite(_doc, strictedByDistanceContours);
        
    }
    private IList<VisibleContour> StrictVisibleContoursByDistance(IList<VisibleContour> visibleContours, double maxDistance)
    {
        // An empty input comes back as the same list, without running Strict.
        if(!visibleContours.Any())
            return visibleContours;
        
        // Each contour is trimmed to maxDistance, and any contour that becomes invalid after
        // trimming is dropped.
        var strictedVisibleContours = visibleContours.Select(x => x.Strict(maxDistance)).Where(x => x.IsValid).ToList();
        return strictedVisibleContours;
    }

    private IList<VisibleContour> GetVisibleContours(IList<VisiblePoint> visiblePoints, XYZ sketchPoint)
    {
        var contours = _visibleContoursDefiner.Get(visiblePoints, sketchPoint);
        return contours;
    }
    /// <summary>
    /// Saves the document for the private steps, which use it through the field.
    /// </summary>
    private void Initialise(Document doc)
    {
        _doc = doc;
    }
    
}
