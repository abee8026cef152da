/*
 * Keeps detail curves on section views in step with property line sketch curves. For each view it
 * projects every sketch curve into the view, pairs the resulting segments with the detail curves
 * already linked to that sketch curve, moves the paired ones, creates the missing ones and deletes
 * the rest. Each detail curve is tied to its sketch curve through extensible storage, and a view's
 * stored line style entity is removed once no such curves remain on it. Every public entry point
 * first stores the target document in a shared field that all private helpers read. Creating and
 * deleting elements needs an open Revit transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using RevitSectionPropertyLines.Entities.Dimensions;
using RevitSectionPropertyLines.Entities.Lines;
using RevitSectionPropertyLines.Entities.Model;
using RevitSectionPropertyLines.Entities.Storage;
using RevitSectionPropertyLines.Entities.Storage.LineStyleStorageNS;

namespace RevitSectionPropertyLines.Entities.SectionLineBuilderNS
{
  public class SectionLineBuilder : ISectionLineBuilder
  {
    #region Instanziierung

    public SectionLineBuilder
    (IModelQueryFactory                   modelQueryFactory
    ,ISectionPropertyProjectionLineStorage sectionPropertyProjectionLineStorage
    ,ISectionPropertyLineProjectionFactory sectionPropertyLineProjectionFactory
    ,IPropertyLineVerticalDimensionsFactory    propertyLineVerticalDimensionsFactory
    ,IPropertyLineSketchLinesCollector  propertyLineSketchLinesCollector
    )
    {
      _lineStorage = sectionPropertyProjectionLineStorage;
      _projectionFactory = sectionPropertyLineProjectionFactory;
      _verticalDimensionsFactory = propertyLineVerticalDimensionsFactory;
      _sketchLinesCollector = propertyLineSketchLinesCollector;
      // The filter is built once here and reused by every collector below to recognise projection
      // lines among the document's curve elements.
      _projectionLinesFilter = modelQueryFactory.
                  CreatePropertyLineSketchProjectionLinesFilter();
    }

    private readonly ISectionPropertyProjectionLineStorage _lineStorage;
    private readonly ISectionPropertyLineProjectionFactory _projectionFactory;
    private readonly IPropertyLineVerticalDimensionsFactory _verticalDimensionsFactory;
    private readonly IPropertyLineSketchLinesCollector     _sketchLinesCollector;
    /// <summary>
    /// Not readonly: each public method overwrites it before calling any helper, so the helpers
    /// always work on the document of the current call.
    /// </summary>
    private          Document                               _doc;
    private readonly ElementFilter                          _projectionLinesFilter;
    
    #endregion

    #region Properties bestimmen
    
    /// <summary>
    /// Runs the reuse, create and delete cycle for one view and each given sketch curve, pairing
    /// new segments with existing detail curves by their vertical order in the view.
    /// </summary>
    private void UpdateLinesOnView
    (IList<DetailCurve> sectionPropertyProjectionLines
    ,View                                         theView
    ,IReadOnlyCollection<ModelCurve>            propertyLineSketchLines
    ,bool                                         isNewCreation
    ,Range                               verticalDimensions
    )
    {
      // Ordering by Y in the crop box's coordinates here keeps the later per-sketch-line subset
      // bottom-to-top, which matches the order of the freshly projected segments.
      var sectionPropertyForPropertyLineSketch =
        FindSectionPropertyLinesOrderedForView(sectionPropertyProjectionLines, theView);

      foreach (var curve in propertyLineSketchLines)
      {
        var projectionLines =
          CreateProjectionLines(theView, curve, verticalDimensions);

        var sectionPropertyLines = FindSectionPropertyLinesForSketchLine(sectionPropertyForPropertyLineSketch, curve);
        // Reuses the first min(new, existing) curves. With 3 new segments and 5 existing curves,
        // the lowest 3 are kept and 2 are removed. With 4 segments and 2 curves, both are kept and
        // 2 are created.
        var linesToAdd = FindLinesToReuse(projectionLines, sectionPropertyLines);
        var linesToRemove = FindLinesToRemove(sectionPropertyLines, linesToAdd);
        // Curves are matched by index, so the lowest existing curve receives the lowest projected
        // segment.
        PlaceLines(linesToAdd, projectionLines, theView, curve, isNewCreation);

        var elements = linesToRemove.Cast<Element>().ToList();

        DeleteElements(elements);
      }
    }

    #endregion

    #region Properties von der Projektionslinie anlegen
    
    /// <summary>
    /// Refreshes only the given property line elements. It touches views that both carry line style
    /// storage and already own projection lines, then clears orphaned lines document-wide.
    /// </summary>
    public void RebuildPropertyLinesOnAllViews
    (Document doc, IList<Element> propertyLines)
    {
      _doc = doc;
      var itsPropertyLineSketchAllLines = FindSketchLines(propertyLines);

      var allViews = FindViewsWithLineStyle();
      var viewsThatHaveLineStyles = FindViewsWithSectionPropertyLines(allViews);
      var allSectionPropertyLines = FindAllSectionPropertyLines();

      foreach (var view in viewsThatHaveLineStyles)
      {
        var verticalDimension =
          FindVerticalDimensions(view);

        var sectionPropertyProjectionLine = 
          SelectLinesOfView(allSectionPropertyLines, view);

        foreach (var propertyLineSketchLine in itsPropertyLineSketchAllLines)
        {
          var sectionPropertyUmzu = 
            SelectLinesOfSketchLine(sectionPropertyProjectionLine, propertyLineSketchLine);
          // Passes false for isNewCreation, so reused curves keep whatever line style they already
          // have.
          UpdateLinesOnView(sectionPropertyUmzu, view, new ReadOnlyCollection<ModelCurve>(new List<ModelCurve> { propertyLineSketchLine }), false, verticalDimension);
        }

        RemoveLineStyleIfUnused(view);
      }

      RemoveOrphanedSectionPropertyLinesFromAllViews(doc);
    }

    /// <summary>
    /// Keeps only those of the given views that own at least one projection line. Views without any
    /// line are dropped from the result.
    /// </summary>
    private IList<View> FindViewsWithSectionPropertyLines
    (IList<View> allSectionViews)
    {
      var sectionViewWithLineStyleIds = 
        allSectionViews.Select(_ => _.Id).ToHashSet();
      var allSectionLines = FindAllSectionPropertyLines();
      var res = allSectionViews.
                  Where(view => allSectionLines.Any(line => sectionViewWithLineStyleIds.
                                              Contains(line.OwnerViewId) && line.OwnerViewId.Equals(view.Id)))
                .ToList();

      return res;
    }

    #endregion

    #region Properties übers Dach der Tragwerksansicht sind Muss-Properties, nur bei neu angelegten Ansichten ausnehmen
    /// <summary>
    /// Refreshes all sketch curves of the document on the given views. For newly created views
    /// every view is processed. Otherwise only views that already own projection lines are
    /// processed.
    /// </summary>
    public void RebuildOnViews
    (Document doc, IList<View> views, bool isNewCreation)
    {
      _doc = doc;
      var allSectionPropertyLines = FindSectionPropertyLinesOnViews(views);
      var itsPropertyLineSketchAllLines = FindPropertyLineSketchAllLines();
      var analyticalModelViews = 
        isNewCreation? views: FindViewsWithSectionPropertyLines(views);

      foreach (var view in analyticalModelViews)
      {
        var verticalDimension =
          FindVerticalDimensions(view);

        UpdateLinesOnView(allSectionPropertyLines, view, itsPropertyLineSketchAllLines, isNewCreation,
                                     verticalDimension);

        RemoveLineStyleIfUnused(view);
      }
    }

    /// <summary>
    /// Deletes projection lines whose stored sketch line link is invalid, then drops the line style
    /// entity from each view they were on if that view is now empty.
    /// </summary>
    public void RemoveOrphanedSectionPropertyLinesFromAllViews
    (Document doc)
    {
      _doc = doc;
      var itsOrphanedSectionPropertyLines = FindOrphanedSectionPropertyLines();

      // With no orphans, nothing is deleted and no view is checked.
      if (!itsOrphanedSectionPropertyLines.Any())
        return;
      
      var allSectionViews =
        FindOwnerViews(itsOrphanedSectionPropertyLines);

      // Deletion must come before the line style check, or the orphans would still count as lines
      // on their views.
      var linesToDelete = itsOrphanedSectionPropertyLines.Cast<Element>().ToList();

      DeleteElements(linesToDelete);

      foreach (var sectionView in allSectionViews)
        RemoveLineStyleIfUnused(sectionView);
    }

    private List<DetailCurve> FindOrphanedSectionPropertyLines()
    {
      var allSectionProjectionLines =
        new FilteredElementCollector(_doc).
          OfClass(typeof(CurveElement)).
          WherePasses(_projectionLinesFilter).
          Where(_ => _ is DetailCurve).
          Cast<DetailCurve>().
          ToList();

      var allOrphanedSectionPropertyLines =
        allSectionProjectionLines.
          Where(IsOrphaned).
          ToList();

      return allOrphanedSectionPropertyLines;
    }

    /// <summary>
    /// Returns one entry per orphaned line, so a view holding several orphans appears several
    /// times. Ids that do not resolve to a view are skipped.
    /// </summary>
    private IList<View> FindOwnerViews
    (List<DetailCurve> orphanedSectionPropertyLines)
    {
      var viewIds = orphanedSectionPropertyLines.
                      Select(_ => _.OwnerViewId);
      var allViews =
        viewIds.
          Select(_doc.GetElement).
          Where(_ => _ is View).
          Cast<View>().
          ToList();
      return allViews;
    }
    
    #endregion

    #region Schritt 1. Managed objects aufsammeln

    private IReadOnlyCollection<ModelCurve> FindPropertyLineSketchAllLines() =>
      _sketchLinesCollector.FindPropertyLineSketchAllLines(_doc);
    
    private IList<DetailCurve> FindSectionPropertyLinesOnViews
    (IList<View> views
    )
    {
      var sectionViews = views.Select(_ => _.Id).ToHashSet();
      var allSectionPropertyLinesRes =
        new FilteredElementCollector(_doc).
          OfClass(typeof(CurveElement)).
          WherePasses(_projectionLinesFilter).
          Cast<DetailCurve>().
          Where(_ => sectionViews.Contains(_.OwnerViewId)).
          ToList();
      
      return allSectionPropertyLinesRes;
    }

    /// <summary>
    /// Expands each property line element into its sketch curves through the collector. An element
    /// with no curves contributes nothing.
    /// </summary>
    private IList<ModelCurve> FindSketchLines
    (IList<Element> itsPropertyLineSketchAllLines)
    {
      var allSketchLines = itsPropertyLineSketchAllLines.
        SelectMany(_sketchLinesCollector.FindSketchCurves).
        ToList();
      return allSketchLines;
    }
    
    private IList<DetailCurve> FindSectionPropertyLinesOrderedForView
    (IList<DetailCurve> sectionPropertyProjectionLines,
     View               theView)
    {
      var forView =
        sectionPropertyProjectionLines.
          Where(_ => _ is DetailCurve).
          Where(_ => _.OwnerViewId.Equals(theView.Id)).
          OrderBy(_ => _.CenterPointTransformed(theView.CropBox.Transform).Y).
          ToList();

      return forView;
    }
    
    private Range FindVerticalDimensions(View theView) =>
      _verticalDimensionsFactory.FindDimensions(theView);
    
    private IList<Line> CreateProjectionLines
    (View       theView,  ModelCurve curve, Range verticalDimensions)
    {
      // ModelCurve is a CurveElement, so the cast gives access to the sketch curve's geometry for
      // projection.
      var projectionLinesDc =
        _projectionFactory.CreateProjection(theView,
                            ((CurveElement)curve).GeometryCurve, verticalDimensions);
    
      // Sorted the same way as the existing curves, by the Y of the centre in crop box
      // coordinates, so index pairing lines up.
      var projectionLines =
        projectionLinesDc.
          OrderBy(_ => _.CenterPointTransformed(theView.CropBox.Transform).Y).
          ToList();
    
      return projectionLines;
    }

    /// <summary>
    /// Picks the curves whose stored sketch line id equals this sketch curve's id. The input order,
    /// and so the Y order, is kept.
    /// </summary>
    private IList<DetailCurve> FindSectionPropertyLinesForSketchLine
    (IList<DetailCurve> sectionPropertyProjectionLines,
     ModelCurve           itsPropertyLineSketchLine)
    {
      var lineStyleDetLineForStructureLine =
        sectionPropertyProjectionLines.
          Where(_ => _ is DetailCurve).
          Where(_ => _lineStorage.GetPropertyLineSketchLine(_).Equals(
                  itsPropertyLineSketchLine.Id)).
          ToList();

      return lineStyleDetLineForStructureLine;
    }

    #endregion

    #region Schritt 2 Linien anlegen, löschen und plazieren
    /// <summary>
    /// Set difference: existing curves for the sketch line minus the ones chosen for reuse.
    /// </summary>
    private IList<DetailCurve> FindLinesToRemove
    (IList<DetailCurve> haveToBeRemoved,
     IList<DetailCurve> toBeAdded)
    {
      var needToBeRemoved = 
        haveToBeRemoved.ToHashSet().Except(toBeAdded).ToList();
      return needToBeRemoved;
    }

    /// <summary>
    /// Takes the smaller of the two counts from the front of the existing list, for example min(2
    /// segments, 3 curves) = 2 curves at indices 0 and 1.
    /// </summary>
    private IList<DetailCurve> FindLinesToReuse
    (IList<Line> lineRef,
     IList<DetailCurve>               sectionPropertyLines)
    {
      var linesToTake = 
        lineRef.Count <= sectionPropertyLines.Count
        ? lineRef.Count
        : sectionPropertyLines.Count;

      var linesToReuse = 
        sectionPropertyLines.
          ToList().
          GetRange(0, linesToTake);
        
      return linesToReuse;
    }
    
    /// <summary>
    /// Indices below the reuse count move an existing curve. Higher indices create new curves, so
    /// the number of curves placed always equals the number of projected segments.
    /// </summary>
    private void PlaceLines
    (IList<DetailCurve> sectionPropertyLines,
     IList<Line>                       lines,
     View                       toTheView,
     ModelCurve                     theStructureLine,
     bool                           newView)
    {
      // The style comes from the id stored on the view. If that id does not resolve to an element,
      // lineStyle is null and curves keep their default style.
      var lineStyle =
        _doc.GetElement(LineStyleStorage.GetFromView(toTheView));
      
      for (int i = 0; i < lines.Count; i++)
      {
        if (i < sectionPropertyLines.Count)
        {
          UpdateSectionPropertyLine(sectionPropertyLines[i], lines[i], newView, lineStyle);
        }
        else
        {
          CreateSectionPropertyLine(lines[i], lineStyle, toTheView, theStructureLine);
        }
      }
    }

    private void CreateSectionPropertyLine
    (Line lineRef,
     Element   lineStyle,
     View  toTheView, ModelCurve theStructureLine)
    {
      var sectionPropertyLine =  
        _doc.Create.NewDetailCurve(toTheView, lineRef);

      if (lineStyle is not null)
        sectionPropertyLine.LineStyle = lineStyle;
          
      // Storing the sketch line id on the new curve is what later lets it be found again for reuse
      // and keeps it from counting as orphaned.
      _lineStorage.SetEntity(sectionPropertyLine, 
                   theStructureLine.Id);
    }

    private void UpdateSectionPropertyLine
    (DetailCurve sectionPropertyLine,
     Line              lineRef,
     bool            newView,
     Element           lineStyle)
    {
      ((LocationCurve)sectionPropertyLine.Location).Curve = lineRef;

      // On an existing view the curve's current style is left alone. The view's style is applied
      // only when the view is newly created.
      if (newView && lineStyle is not null)
        sectionPropertyLine.LineStyle = lineStyle;
    }
    
    private void DeleteElements
    (IList<Element> collection)
    {
      // Returns early on an empty list, so the document is not asked to delete nothing.
      if (!collection.Any())
        return;
          
      var collected = 
        collection.Select(_ => _.Id).ToList();
      _doc.Delete(collected);
    }
    #endregion

    #region Schritt 3 Linienstyle (Element) entsorgen
    
    private void RemoveLineStyleIfUnused
    (View theView)
    {
      // Any remaining projection line on the view keeps its line style entity in place.
      if (FindSectionPropertyLinesOfViews(new List<View>(){ theView }).Any())
        return;
      
      LineStyleStorage.DeleteEntity(theView);
    }
    private IList<DetailCurve> FindSectionPropertyLinesOfViews
    (IList<View> allSectionViews)
    {
      var allSectionViewsHashSet =
        allSectionViews.
          Select(_ => _.Id).
          ToHashSet();
      
      var allPropertyLineSketchProjectionLines =
        new FilteredElementCollector(_doc).
          OfClass(typeof(CurveElement)).
          WherePasses(_projectionLinesFilter).Cast<DetailCurve>().
          Where(_ => allSectionViewsHashSet.Contains(_.OwnerViewId)).
          ToList();

      return allPropertyLineSketchProjectionLines;
    }

    /// <summary>
    /// A line counts as orphaned when its stored sketch line link reads as InvalidElementId.
    /// </summary>
    private bool IsOrphaned(DetailCurve _) =>
      _lineStorage.GetPropertyLineSketchLine(_).Equals(ElementId.InvalidElementId);
    
    private IList<DetailCurve> SelectLinesOfSketchLine
    (IList<DetailCurve> sectionPropertyProjectionLines,
     ModelCurve            itsPropertyLineSketchLine)
    {
      var lineStyleDetLineForStructureLine =
        sectionPropertyProjectionLines.
          Where(_ => _ is DetailCurve).
          Where(_ => _lineStorage.GetPropertyLineSketchLine(_).
                  Equals(itsPropertyLineSketchLine.Id)).
          ToList();

      return lineStyleDetLineForStructureLine;
    }

    private IList<DetailCurve> SelectLinesOfView
    (IList<DetailCurve> sectionPropertyProjectionLines,
     View                               theView)
    {
      var forView = 
        sectionPropertyProjectionLines.
          Where(_ => _ is DetailCurve).
          Where(_ => _.OwnerViewId.Equals(theView.Id)).
          ToList();

      return forView;
    }
    
    /// <summary>
    /// Checks the type first and then tests each curve against the projection filter in memory,
    /// across all views.
    /// </summary>
    private IList<DetailCurve> FindAllSectionPropertyLines() =>
      new FilteredElementCollector(_doc).
        OfClass(typeof(CurveElement)).
        Where(_ => _ is DetailCurve).Cast<DetailCurve>().
        Where(_projectionLinesFilter.PassesFilter).
        ToList();

    /// <summary>
    /// Finds views that carry an extensible storage entity of the line style schema, whether or not
    /// any lines are on them yet.
    /// </summary>
    private IList<View> FindViewsWithLineStyle() =>
      new FilteredElementCollector(_doc).
        OfClass(typeof(View)).
        WherePasses(new ExtensibleStorageFilter(LineStyleStorage.Guid)).
        Cast<View>().
        ToList();
    #endregion
  }
}
