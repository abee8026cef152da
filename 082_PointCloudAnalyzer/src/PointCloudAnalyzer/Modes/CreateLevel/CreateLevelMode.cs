/*
 * Lets the user pick a region of a point cloud, finds the heights where its points cluster,
 * previews each height as a translucent horizontal mesh, and creates Revit levels at the heights
 * the user ticks. Start drives the whole run: area selection, point lookup, CalculateRanges, then
 * CreateShapes inside a TransactionGroup, a checkbox overlay and a blocking pick loop. While the
 * pick loop runs, the selector calls CheckedAction when a box changes, and the viewport manager
 * calls BackgroundAction. Selection records in _escapePressed whether the user cancelled, and
 * Start reads it to choose between rolling everything back and creating levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PointCloudAnalyzer.Analysis;
using PointCloudAnalyzer.Extensions;
using PointCloudAnalyzer.Geometry.Shapes;
using PointCloudAnalyzer.PointCloudToTopography.Entities.Settings.Enums;
using PointCloudAnalyzer.PointCloudToTopography.Handlers;
using PointCloudAnalyzer.States;
using PointCloudAnalyzer.UI.Panels;
using PointCloudAnalyzer.Utilities;
using PointCloudAnalyzer.Views;
using RevitWPFConnector.IntermediateModel.Management;
using RevitWPFConnector.Model.Interaction.CheckBoxElementsSelection;

namespace PointCloudAnalyzer.Modes.CreateLevel;

public class CreateLevelMode : UIMode
{
    /// <summary>
    /// The level types are read in the constructor and ordered by name; if collection throws, the
    /// list stays empty.
    /// </summary>
    public Document _doc;

    private UIDocument _interactiveUidoc = null;
    private CreateLevelPanel _panel;

    private PointCloudAnalysis _pcAnalysis;
    public LevelType _selectedLevelType;

    public List<LevelType> _levelTypes = new();

    private CheckBoxElementSelector _selectLevelElements;

    /// <summary>
    /// Passed to PointCloudAreaSelector when the area is picked.
    /// </summary>
    public double RangeTolerance = 0;
    /// <summary>
    /// Added to each chosen band height when the level is created; it does not change the labels
    /// shown in the overlay.
    /// </summary>
    public double OffsetFromRange = 0;

    /// <summary>
    /// Used only as the minimum ratio (0.2) of a band's point count to the densest band's count in
    /// CalculateRanges.
    /// </summary>
    private double _levelStepMm = 0.2;
    /// <summary>
    /// Height of each elevation band in internal units, shared by the area selector and
    /// CalculateRanges.
    /// </summary>
    private double _levelStepFoot = 0.16404199475065617;

    /// <summary>
    /// Upper limit on how many bands CalculateRanges keeps.
    /// </summary>
    private int _blockTolerance = 30;

    /// <summary>
    /// Set by Selection when the pick ends through a user Escape, read by Start after the loop, and
    /// cleared by ResetVariables at each Start.
    /// </summary>
    private bool _escapePressed = false;

    /// <summary>
    /// Blue, 90% transparent override for ticked previews; light blue for unticked ones is in
    /// _hidedSettings.
    /// </summary>
    private OverrideGraphicSettings _selectedSettings = new OverrideGraphicSettings();
    private OverrideGraphicSettings _hidedSettings = new OverrideGraphicSettings();

    public CreateLevelMode(PointCloudAnalysis pointCloudAnalysis)
    {
        _doc = pointCloudAnalysis.PointCloudInstance.Document;
        _interactiveUidoc = new UIDocument(_doc);
        _pcAnalysis = pointCloudAnalysis;

        try
        {
            // Collect all level types
            _levelTypes = new FilteredElementCollector(_doc)
                .OfClass(typeof(LevelType))
                .Cast<LevelType>()
                .OrderBy(z => z.Name)
                .ToList();
        }
        catch
        {
        }

        _panel = new CreateLevelPanel(this);

        // Define blue transparency settings
        _selectedSettings.SetProjectionLineColor(new Autodesk.Revit.DB.Color(0, 0, 255));
        _selectedSettings.SetSurfaceForegroundPatternColor(new Autodesk.Revit.DB.Color(0, 0, 255));
        _selectedSettings.SetSurfaceTransparency(90);

        // The solid fill pattern is only applied when the session holds a still-valid one, so
        // otherwise only colours and transparency are overridden.
        if (SessionState.SolidFillPattern?.IsValidObject == true)
        {
            _selectedSettings.SetSurfaceForegroundPatternId(SessionState.SolidFillPattern.Id);
        }

        // Define light blue transparency settings
        _hidedSettings.SetProjectionLineColor(new Autodesk.Revit.DB.Color(173, 216, 230));
        _hidedSettings.SetSurfaceForegroundPatternColor(new Autodesk.Revit.DB.Color(173, 216, 230));
        _hidedSettings.SetSurfaceTransparency(90);
        if (SessionState.SolidFillPattern?.IsValidObject == true)
        {
            _hidedSettings.SetSurfaceForegroundPatternId(SessionState.SolidFillPattern.Id);
        }
    }


    public PointCloudToTopography.Entities.Settings.Enums.UIModes GetUIModeDefinition()
    {
        return PointCloudToTopography.Entities.Settings.Enums.UIModes.CreateLevelMode;
    }

    public void SetUIPanel()
    {
        UIControlHandler.ViewModel?.SetModePanel(_panel);
    }

    private void ResetVariables()
    {
        _escapePressed = false;
        _pcAnalysis?.ResetSearchAreaDiameterValue();
    }

    public void Start()
    {
        try
        {
            ResetVariables();

            SetUIPanel();

            // The selector blocks while the user picks the area and returns the clipping planes
            // that bound the chosen region.
            PointCloudAreaSelector pointCloudAreaSelector = new PointCloudAreaSelector(_pcAnalysis, RangeTolerance, _levelStepFoot);
            List<Plane> clippedPlanes = pointCloudAreaSelector.Select();

            // The mode can be switched while selection is modal; in that case ActiveMode is left
            // as it is, because another mode now owns it.
            if (!UIControlHandler.ActiveMode.Equals(UIModes.CreateLevelMode))
            {
                return;
            }

            if (pointCloudAreaSelector.IsUserClosed || UIControlHandler.IsClosing)
            {
                UIControlHandler.ActiveMode = UIModes.None;
                return;
            }

            if (!clippedPlanes.AtLeastOne())
            {
                // The main window is disabled and cannot close while the modal message is open,
                // and both are restored afterwards; the same sequence is repeated for each empty
                // result below.
                UIControlHandler.Window.AllowClosing = false;
                UIControlHandler.Window.IsEnabled = false;
                TaskDialog.Show(Localizer.Translate(Resourse.Message), Localizer.Translate(Resourse.NoPointsFoundTheSelectedRegion));
                UIControlHandler.Window.IsEnabled = true;
                UIControlHandler.Window.AllowClosing = true;
                UIControlHandler.ActiveMode = UIModes.None;
                return;
            }

            List<XYZ> points = _pcAnalysis?.FindPoints(clippedPlanes).CloudPointsInRevitModel;

            if (!points.AtLeastOne())
            {
                UIControlHandler.Window.AllowClosing = false;
                UIControlHandler.Window.IsEnabled = false;
                TaskDialog.Show(Localizer.Translate(Resourse.Message), Localizer.Translate(Resourse.NoPointsFoundTheSelectedRegion));
                UIControlHandler.Window.IsEnabled = true;
                UIControlHandler.Window.AllowClosing = true;
                UIControlHandler.ActiveMode = UIModes.None;
                return;
            }

            List<double> ranges = CalculateRanges(points);

            if (!ranges.AtLeastOne())
            {
                UIControlHandler.Window.AllowClosing = false;
                UIControlHandler.Window.IsEnabled = false;
                TaskDialog.Show(Localizer.Translate(Resourse.Message), Localizer.Translate(Resourse.NoDataFound));
                UIControlHandler.Window.IsEnabled = true;
                UIControlHandler.Window.AllowClosing = true;
                UIControlHandler.ActiveMode = UIModes.None;
                return;
            }

            // Preview shapes, colour overrides and new levels all run inside this group, so a
            // cancel rolls all of them back, and a confirm merges them into one undo step.
            TransactionGroup tg = new TransactionGroup(_doc);
            try
            {
                tg.Start(Localizer.Translate(Resourse.SetLevel));

                // Only the first four bounding points are used as the footprint; each range gets
                // one horizontal quad at that height.
                List<(ElementId PlaneId, double Range)> shapesShow = CreateShapes(pointCloudAreaSelector.GetBoundingPoints().Take(4).ToList(), ranges);
                List<Element> elementsShow = shapesShow.Select(x => GetElementById(x)).ToList();

                IntermediateModelManager ctx = new IntermediateModelManager(_interactiveUidoc, false)
                {
                    UnsubscribeEvents = false
                };
                ctx?.DisableViewportModel();

                this._selectLevelElements = new CheckBoxElementSelector(ctx.GetWindow(), elementsShow, new CheckBoxElementSelectorOptions
                {
                    CheckedAction = CheckedAction
                });

                double shiftedRange = 0;

                try
                {
                    // LEVEL_RELATIVE_BASE_TYPE equal to 0 selects the project base point
                    // elevation, otherwise the survey point; with no selected type the value is
                    // null, Equals(0) is false, and the survey point is used. A thrown exception
                    // leaves the shift at 0.
                    int? elevationBase = _selectedLevelType?.get_Parameter(BuiltInParameter.LEVEL_RELATIVE_BASE_TYPE).AsInteger();
                    shiftedRange = elevationBase.Equals(0) ? GeometryExtensions.BasePointElevation(_doc) : GeometryExtensions.SurveyPointElevation(_doc);
                }
                catch
                {
                }

                // SHIFT RANGE
                var checkBoxes = this._selectLevelElements.GetCheckBoxes();
                try
                {
                    foreach (var element in checkBoxes)
                    {
                        // Labels show the band height minus the shift, in metres, formatted in
                        // project units; e.g. range 12.0 ft with shift 2.0 ft gives 10 ft, about
                        // 3.048 m. Commas are replaced so the number reaches the formatter with a
                        // dot separator.
                        var levelRange = shapesShow.FirstOrDefault(x => x.PlaneId == element.Value.Id).Range;
                        levelRange = levelRange - shiftedRange;
                        var levelValue = SessionState.Connector.ConvertFromInternalUnits(_doc, levelRange, InternalUnitType.Meters).ToString().Replace(",", ".");
                        var levelString = SessionState.Connector.ChangeTextToExternalUnitFormat(levelValue, SessionState.ProjectUnits, InternalUnitType.Meters);

                        element.Key.Content = new TextBlock
                        {
                            Text = levelString,
                            Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black),
                            Background = new SolidColorBrush(System.Windows.Media.Colors.White)
                        };
                    }
                }
                catch
                {
                }

                // BackgroundAction runs repeatedly while the pick loop below is active, keeping
                // the selection count and the checkbox positions current.
                ctx?.SetBackgroundAction(BackgroundAction);
                _selectLevelElements?.RegisterTab();

                // Blocks until Selection returns, that is, until the pick is ended by Escape from
                // the user or by code.
                ctx?.Start(Selection);

                _selectLevelElements?.UnregisterTab();

                // The ticked elements are read before Stop clears the selector.
                List<Element> selectedElements = _selectLevelElements.GetSelectedElements();


                _selectLevelElements?.Stop();
                ctx.Stop(true);

                if (!UIControlHandler.ActiveMode.Equals(UIModes.CreateLevelMode))
                {
                    return;
                }

                // A user Escape, no ticked shapes or a closing window all count as cancel; the
                // view is saved before the rollback and restored after it, so the camera does not
                // jump when the preview shapes vanish.
                if (_escapePressed || !selectedElements.AtLeastOne() || UIControlHandler.IsClosing)
                {
                    // Restore the current view based on the user's saved preferences, subsequently rolling back all the operations performed.
                    ViewNavigator viewNavigator = new ViewNavigator();
                    viewNavigator.Save(_interactiveUidoc);

                    if (tg.HasStarted())
                    {
                        tg.RollBack();
                    }

                    viewNavigator.Restore();
                }

                else
                {
                    // Create a transaction to process changes
                    Transaction transaction = new(_doc);
                    // A transaction is started only when the document is not already modifiable
                    // and committed only if started; CheckedAction and CreateShapes follow the
                    // same pattern.
                    bool isModifiable = _doc.IsModifiable;

                    if (!isModifiable)
                    {
                        transaction.Start(Resourse.CreateLevel);
                    }

                    foreach (Element elementToModify in selectedElements)
                    {
                        try
                        {
                            // Levels are created at the unshifted band centre plus
                            // OffsetFromRange; the base or survey shift affects only the labels. A
                            // failure on one level is swallowed so the remaining levels are still
                            // created.
                            double levelRange = shapesShow.FirstOrDefault(x => x.PlaneId == elementToModify.Id).Range;
                            levelRange += OffsetFromRange;

                            Level level = Level.Create(_doc, levelRange);
                            if (_selectedLevelType?.IsValidObject == true)
                            {
                                level.ChangeTypeId(_selectedLevelType.Id);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }

                    // Removing the shapes created for calculation
                    try
                    {
                        // Only preview shapes that are still valid are deleted, inside the same
                        // transaction as the new levels.
                        _doc?.Delete(elementsShow.Where(x => x.IsValidObject).Select(x => x.Id).ToList());
                    }
                    catch
                    {

                    }

                    if (transaction.HasStarted())
                    {
                        transaction.Commit();
                    }

                    // The step is recorded under the SetLevel name before the group is merged into
                    // a single undo entry.
                    StatesManager.Add(Localizer.Translate(Resourse.SetLevel));
                    tg.Assimilate();
                }
            }
            finally
            {
                tg.Dispose();
            }

            // Reached only after the confirm or cancel branch; the early returns set or keep
            // ActiveMode themselves.
            UIControlHandler.ActiveMode = UIModes.None;
        }
        catch (Exception)
        {
        }
        finally
        {
            // Runs on every exit path, including early returns and swallowed exceptions.
            UIControlHandler.Instance?.Raise();
        }
    }

    public void Stop()
    {
        UIControlHandler.EscSentProgrammatically = false;
    }

    /// <summary>
    /// Recolours a preview when its checkbox changes: ticked gets the blue override, unticked the
    /// light blue one. Ids that no longer resolve to a valid element are ignored.
    /// </summary>
    private void CheckedAction(ElementId elementId, bool isChecked)
    {
        Element element = _doc.GetElement(elementId);

        if (element?.IsValidObject != true)
        {
            return;
        }

        Transaction transaction = new(_doc);
        bool isModifiable = _doc.IsModifiable;

        if (!isModifiable)
        {
            transaction.Start(Resourse.CreateLevel);
        }

        if (isChecked)
        {
            _interactiveUidoc.ApplyOverridesToOpenViews(element, _selectedSettings);
        }
        else
        {
            _interactiveUidoc.ApplyOverridesToOpenViews(element, _hidedSettings);
        }

        if (transaction.HasStarted())
        {
            transaction.Commit();
        }
    }

    /// <summary>
    /// PickObject with ObjectType.Nothing accepts no pick, so it only ends by throwing; the throw
    /// counts as a user cancel unless UIControlHandler flagged the Escape as sent by code, which
    /// Start then treats as confirm.
    /// </summary>
    private void Selection()
    {
        _interactiveUidoc?.EnsureActiveView();

        try
        {
            _interactiveUidoc?.Selection?.PickObject(ObjectType.Nothing);
        }
        catch  (Exception)
        {
            _escapePressed = !UIControlHandler.EscSentProgrammatically;
        }
    }
    
    /// <summary>
    /// Enables azy only while at least one shape is ticked and shows the ticked count in azz,
    /// cleared when none; values are written only when they change.
    /// </summary>
    private void BackgroundAction()
    {
        List<Element> updatedElements = _selectLevelElements.GetSelectedElements();

        if (UIControlHandler.Window != null)
        {
            if (!updatedElements.AtLeastOne())
            {
                if (UIControlHandler.Window.azy.IsEnabled)
                {
                    UIControlHandler.Window.azy.IsEnabled = false;
                } 
                
                if (!UIControlHandler.Window.azz.Text.Equals(string.Empty))
                {
                    UIControlHandler.Window.azz.Text = string.Empty;
                }
            }
            else
            {
                if (!UIControlHandler.Window.azy.IsEnabled)
                {
                    UIControlHandler.Window.azy.IsEnabled = true;
                }

                if (!UIControlHandler.Window.azz.Text.Equals(updatedElements.Count.ToString()))
                {
                    UIControlHandler.Window.azz.Text = updatedElements.Count.ToString();
                }
            }
        }
       
        _selectLevelElements?.UpdateCheckBoxPositions();
    }
    
    /// <summary>
    /// Builds one generic-model DirectShape per range, gives it the blue override and pairs its id
    /// with the range for later lookup. A range whose mesh is empty or throws is skipped, so the
    /// result can be shorter than ranges.
    /// </summary>
    private List<(ElementId PlaneId, double Range)> CreateShapes(List<XYZ> bpoints, List<double> ranges)
    {
        List<(ElementId PlaneId, double Range)> shapes = new();

        Transaction transaction = new(_doc);
        bool isModifiable = _doc.IsModifiable;

        if (!isModifiable)
        {
            transaction.Start(Resourse.CreateMesh);
        }

        foreach (double r in ranges)
        {
            var geometryObjects = this.Create(bpoints, r);
            if (geometryObjects.AtLeastOne())
            {
                DirectShape ds = null;
                try
                {
                    ds = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
                    ds.SetPresentationType(true);

                    _interactiveUidoc?.ApplyOverridesToOpenViews(ds, _selectedSettings);
                    ds.SetShape(geometryObjects.Where(x => x.IsValidObject).ToList());
                    shapes.Add((ds.Id, r));
                }
                catch
                {
                }
            }
        }

        if (transaction.HasStarted())
        {
            transaction.Commit();
        }

        return shapes;
    }
    
    /// <summary>
    /// Moves every footprint point to Z = range and builds one tessellated face as a mesh, aborting
    /// instead of falling back. An outcome of Nothing or any exception returns an empty list.
    /// </summary>
    private List<GeometryObject> Create(List<XYZ> slicePoints, double range)
    {
        try
        {
            slicePoints = slicePoints
                .Select(x => new XYZ(x.X, x.Y, range))
                .ToList();

            TessellatedFace tessellatedFace = new TessellatedFace(slicePoints, ElementId.InvalidElementId);
            var tsb = new TessellatedShapeBuilder
            {
                Fallback = TessellatedShapeBuilderFallback.Abort,
                Target = TessellatedShapeBuilderTarget.Mesh
            };
            tsb.OpenConnectedFaceSet(true);
            tsb.AddFace(tessellatedFace);
            tsb.CloseConnectedFaceSet();

            tsb.Build();

            var result = tsb.GetBuildResult();
            if (result.Outcome != TessellatedShapeBuilderOutcome.Nothing)
            {
                return result.GetGeometricalObjects().ToList();
            }
        }
        catch
        {
        }
        
        return new List<GeometryObject>();
    }

    /// <summary>
    /// Splits the Z span into bands of _levelStepFoot, counts points per band, keeps dense bands
    /// and returns their centre heights in ascending order. An empty input returns an empty list.
    /// </summary>
    private List<double> CalculateRanges(List<XYZ> points)
    {
        if (!points.AtLeastOne())
        {
            return new List<double>();
        }

        points = points.OrderBy(p => p.Z).ToList();

        double first = points.First().Z;
        double last = points.Last().Z;

        List<(int Precision, double Range, List<XYZ> Points)> stepPoints = new();
        double stepRange = first;

        // The loop index becomes the band's Precision, counted upward from the lowest point; e.g.
        // with first = 10.0 the bands are (10.0, 10.164), (10.164, 10.328) and so on, with open
        // bounds.
        for (int precision = 0; stepRange < last; precision++)
        {
            double endRange = stepRange + _levelStepFoot;
            double centerRange = (endRange + stepRange) / 2;

            var pts = points.Where(p => stepRange < p.Z && p.Z < endRange).ToList();
            if (pts.AtLeastOne())
            {
                stepPoints.Add((precision, centerRange, pts));
                // Matched points are removed so later scans search a smaller list.
                points = points.Except(pts).ToList();
            }

            stepRange += _levelStepFoot;
        }

        // After this descending sort the first entry is the densest occupied band, and every other
        // band's density is measured against it.
        stepPoints = stepPoints.OrderByDescending(s => s.Points.Count).ToList();

        // Keeping the bands whose point count reaches the required share of the first band.
        List<(int Precision, double Range, List<XYZ> Points)> chosenQuantity = new();

        if (stepPoints.AtLeastOne())
        {
            chosenQuantity.Add(stepPoints.First());

            if (stepPoints.Count > 1)
            {
                foreach ((int Precision, double Range, List<XYZ> Points) step in stepPoints.Skip(1))
                {
                    // Ratio against the densest band, e.g. with 500 points there, a band of 90
                    // (0.18) is dropped and one of 120 (0.24) is kept.
                    double ratio = (double)step.Points.Count / (double)stepPoints.First().Points.Count;

                    if (ratio >= _levelStepMm)
                    {
                        chosenQuantity.Add(step);
                    }
                }
            }
        }
        
        // Sorting by Precision puts bands back in height order before grouping into consecutive
        // runs.
        chosenQuantity = chosenQuantity.OrderBy(pd => pd.Precision).ToList();

        // Each run of consecutive indices is expanded back to its full first-to-last span, and
        // only bands whose Precision lies in a span are kept, capped at _blockTolerance bands from
        // the bottom.
        List<int> levelIndices = GroupCourses(chosenQuantity.Select(cq => cq.Precision).ToList())
            .Select(group => new Pair3<int, int>(group.First(), group.Last()))
            .Select(range => Enumerable.Range(range.First, range.Second - range.First + 1).ToList())
            .SelectMany(indices => indices)
            .Distinct()
            .ToList();

        chosenQuantity = chosenQuantity
            .Where(band => levelIndices.Any(index => index.Equals(band.Precision)))
            .Take(_blockTolerance)
            .ToList();

        List<double> stepRanges = chosenQuantity.Select(x => x.Range).OrderBy(x => x).ToList();
        List<double> distinctRanges = new();

        if (stepRanges.AtLeastOne())
        {
            distinctRanges.Add(stepRanges[0]);
        }

        double minimumGap = 0.1;

        // A centre is kept only when it lies more than minimumGap (0.1) above the last kept
        // centre.
        for (int i = 1; i < stepRanges.Count; i++)
        {
            if (Math.Abs(stepRanges[i] - distinctRanges.Last()) > minimumGap)
            {
                distinctRanges.Add(stepRanges[i]);
            }
        }

        return distinctRanges;
    }

    /// <summary>
    /// Splits an ascending index list into runs of consecutive values, e.g. [2,3,4,7,9,10] gives
    /// [[2,3,4],[7],[9,10]]; an empty list gives no groups.
    /// </summary>
    private List<List<int>> GroupCourses(List<int> courses)
    {
        var groups = new List<List<int>>();
        var enumerator = new List<int>();

        for (int i = 0; i < courses.Count; i++)
        {
            if (!enumerator.AtLeastOne() || courses[i] == enumerator[enumerator.Count - 1] + 1)
            {
                enumerator.Add(courses[i]);
            }
            else
            {
                // A copy is stored because the working list is cleared and reused for the next
                // run.
                groups.Add(new List<int>(enumerator));
                enumerator.Clear();
                enumerator.Add(courses[i]);
            }
        }

        if (enumerator.AtLeastOne())
        {
            groups.Add(enumerator);
        }
        
        return groups;
    }

    private Element GetElementById((ElementId PlaneId, double) result)
    {
        return _doc.GetElement(result.PlaneId);
    }
}
