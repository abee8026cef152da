using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
///     Переносит линии и точки эскиза на вектор между двумя указанными точками
/// </summary>
internal sealed class TranslateSketchCommand : IItemProcessor
{
      private readonly IProfileEditor _profileEditor;
      private readonly IElementMover _elementMover;
      private readonly ISelectionFilterFactory _selectionFilterFactory;
      private readonly IPlaneCutter _planeCutter;
      private readonly IFaceCollector _faceCollector;
      private readonly ISettingsStore _settingsStore;
      private readonly IGeometryOperations _geometryOperations;
      private readonly IViewController _viewController;
      private readonly ICurveIndex _curveIndex;
      private readonly ILocalizer _localizer;
      private readonly IOptionsHolder _optionsHolder;
      private readonly IViewNavigator _viewNavigator;
      private readonly ISegmentManager _segmentManager;
      private readonly IInitializer2 _initializer;
      private Document _document;
      private UIDocument _uiDocument;
      private XYZ _lastPoint;
      private IList<IEditCommand> _commands;
      private UIApplication _uiApplication;

      public TranslateSketchCommand(IProfileEditor profileEditor, IElementMover elementMover,
            ISelectionFilterFactory selectionFilterFactory, IPlaneCutter planeCutter, IFaceCollector faceCollector,
            ISettingsStore settingsStore, IGeometryOperations geometryOperations, IViewController viewController,
            ICurveIndex curveIndex, ILocalizer localizer, IOptionsHolder optionsHolder, IViewNavigator viewNavigator,
            ISegmentManager segmentManager, IInitializer2 initializer)
      {
            _profileEditor = profileEditor;
            _elementMover = elementMover;
            _selectionFilterFactory = selectionFilterFactory;
            _planeCutter = planeCutter;
            _faceCollector = faceCollector;
            _settingsStore = settingsStore;
            _geometryOperations = geometryOperations;
            _viewController = viewController;
            _curveIndex = curveIndex;
            _localizer = localizer;
            _optionsHolder = optionsHolder;
            _viewNavigator = viewNavigator;
            _segmentManager = segmentManager;
            _initializer = initializer;
      }

      public void Apply(UIApplication uiApplication, IList<IEditCommand> commands)
      {
            _uiApplication = uiApplication;
            // The preview transaction is rolled back inside PickTranslation, so the document is
            // unchanged when no translation is picked.
            var translation = PickTranslation(uiApplication, commands);
            if (translation == null)
            {
                  _segmentManager.Commit();
                  return;
            }

            var lines = commands.OfType<CreaseLine>().Select(creaseLine => creaseLine.Line).ToList();
            // Stops without moving anything when the profile editor rejects the translation
            // vector.
            if (!_profileEditor.ContainsPoint(translation))
                  return;

            // The index is cleared in its own committed transaction before the moved lines are
            // indexed anew.
            ClearCurveIndex();
            TranslateLines(lines, translation);
            _viewController.RefreshView();
      }

      private void TranslateLines(IList<Line> lines, XYZ translation)
      {
            using (var transaction = new Transaction(_document))
            {
                  transaction.Start(StringResolver.Lookup2(-1193611259));
                  var transform = Transform.CreateTranslation(translation);
                  // OfType<Line> drops any transformed curve that is not a Line.
                  var movedLines = lines.Select(line => line.CreateTransformed(transform)).OfType<Line>().ToList();
                  var newCommands = _curveIndex.GetItems(movedLines);
                  // All existing crease lines are dropped and replaced by the indexed moved lines;
                  // other commands are kept in their order.
                  var allCommands = _faceCollector.GetCommands()
                        .Where(command => !(command is CreaseLine))
                        .ToList()
                        .Concat(newCommands)
                        .ToList();
                  _faceCollector.SetCommands(allCommands);
                  transaction.Commit();
            }
      }

      private void ClearCurveIndex()
      {
            using (var transaction = new Transaction(_document))
            {
                  transaction.Start(StringResolver.Lookup2(-1193621079));
                  _curveIndex.ClearIndex();
                  transaction.Commit();
            }
      }

      private XYZ PickTranslation(UIApplication uiApplication, IList<IEditCommand> commands)
      {
            CacheDocument(uiApplication);
            // Commands are applied only for preview while picking; RollBack undoes them, and the
            // view state is saved before and restored after so the rollback does not reset the
            // view.
            using (var transaction = new Transaction(_document))
            {
                  transaction.Start(StringResolver.Lookup2(-1193611243));
                  var filterSettings = new FilterSettings();
                  filterSettings.SetEnabled(false);
                  _initializer.StartTracking(_uiApplication, filterSettings);
                  ApplyCommands(commands);
                  var translation = PickTwoPoints();
                  _viewNavigator.Save(_uiDocument);
                  transaction.RollBack();
                  _viewNavigator.Restore();
                  return translation;
            }
      }

      public void Revert(UIApplication uiApplication, IList<IEditCommand> commands)
      {
            _uiApplication = uiApplication;
            var isFirstStep = true;
            _commands = commands;
            CacheDocument(uiApplication);
            // With repeat enabled, each new step starts from the previous step's end point, so
            // moves chain until a pick is cancelled.
            while (true)
            {
                  var translation = PickStepTranslation(isFirstStep);
                  if (translation == null)
                  {
                        _segmentManager.Commit();
                        return;
                  }

                  _commands = TranslateCommands(_commands, translation);
                  _viewController.RefreshView();
                  if (!_settingsStore.IsRepeatEnabled())
                        break;

                  isFirstStep = false;
            }
      }

      private XYZ PickStepTranslation(bool isFirstStep)
      {
            using (var transaction = new Transaction(_document))
            {
                  transaction.Start(StringResolver.Lookup2(-1193611058));
                  var filterSettings = new FilterSettings();
                  filterSettings.SetEnabled(false);
                  _initializer.StartTracking(_uiApplication, filterSettings);
                  ApplyCommands(_commands);
                  // Only the first step asks for a start point; later steps reuse _lastPoint from
                  // the previous step.
                  var startPoint = isFirstStep
                        ? PickPoint(null, false, _localizer.Translate2(MultiLangKey.SlFirstPoint))
                        : _lastPoint;
                  // Returning from inside the using disposes the started transaction without
                  // commit, so the preview changes are discarded.
                  if (startPoint == null)
                        return null;

                  _lastPoint = PickPoint(startPoint, true, _localizer.Translate2(MultiLangKey.SlSecondPoint));
                  if (_lastPoint == null)
                        return null;

                  // Example: picks (1,2,0) then (4,6,0) give a translation of (3,4,0).
                  var translation = _lastPoint - startPoint;
                  _viewNavigator.Save(_uiDocument);
                  transaction.RollBack();
                  _viewNavigator.Restore();
                  return translation;
            }
      }

      private IList<IEditCommand> TranslateCommands(IList<IEditCommand> commands, XYZ translation)
      {
            // Distinct keeps points shared by several commands from being moved twice.
            var points = commands.SelectMany(command => command.Points).Distinct().ToList();
            var movedPoints = MovePoints(points, translation);
            _profileEditor.HandlePointRemoval(movedPoints);
            // Points the profile editor marks as removed after the move are left out of the
            // rebuilt command list.
            var keptPoints = movedPoints.Where(point => !point.IsRemoved).ToList();
            TranslateBoundary(commands, translation);
            var result = RebuildCommands(keptPoints, commands, translation);
            SaveCommands(result);
            return result;
      }

      private IList<IEditCommand> RebuildCommands(List<IProfilePoint> points, IList<IEditCommand> commands,
            XYZ translation)
      {
            var transform = Transform.CreateTranslation(translation);
            var lines = commands.OfType<CreaseLine>()
                  .Select(creaseLine => creaseLine.Line)
                  .Select(line => line.CreateTransformed(transform))
                  .OfType<Line>()
                  .ToList();
            var newCommands = _curveIndex.GetItems(lines);
            var newPoints = newCommands.SelectMany(command => command.Points).ToList();
            // Result order: surviving moved points, then points of the new line commands, with
            // duplicates removed, then the line commands themselves.
            return points.Concat(newPoints).Distinct().Concat<IEditCommand>(newCommands).ToList();
      }

      private void TranslateBoundary(IList<IEditCommand> commands, XYZ translation)
      {
            var transform = Transform.CreateTranslation(translation);
            var lines = commands.OfType<CreaseLine>()
                  .Select(creaseLine => creaseLine.Line.CreateTransformed(transform))
                  .OfType<Line>()
                  .ToList();
            // This returns when the list is empty, so the boundary step runs only when crease
            // lines were found.
            if (CollectionHelper.IsNullOrEmpty(lines))
                  return;

            _profileEditor.TrySetBoundary(lines.Cast<Curve>().ToList(), false);
            ClearCurveIndex();
      }

      private void SaveCommands(IList<IEditCommand> commands)
      {
            using (var transaction = new Transaction(_document))
            {
                  transaction.Start(StringResolver.Lookup2(-1193611048));
                  _faceCollector.SetCommands(commands);
                  transaction.Commit();
            }
      }

      private List<IProfilePoint> MovePoints(IList<IProfilePoint> points, XYZ translation)
      {
            var transform = Transform.CreateTranslation(translation);
            using (var transaction = new Transaction(_document))
            {
                  transaction.Start(StringResolver.Lookup2(-1193611098));
                  var movedPoints = points.Select(point => point.CreateTransformed(transform)).ToList();
                  transaction.Commit();
                  return movedPoints;
            }
      }

      private XYZ PickTwoPoints()
      {
            var startPoint = PickPoint(null, false, _localizer.Translate2(MultiLangKey.SlFirstPoint));
            if (startPoint == null)
                  return null;

            var endPoint = PickPoint(startPoint, true, _localizer.Translate2(MultiLangKey.SlSecondPoint));
            if (endPoint == null)
                  return null;

            return endPoint - startPoint;
      }

      private XYZ PickPoint(XYZ startPoint, bool isSecondPoint, string prompt)
      {
            try
            {
                  var pickState = isSecondPoint ? PickState.SecondPoint : PickState.FirstPoint;
                  ServiceContainer.GetActiveUIDocument().Publish(ToolStatus.Picking);
                  ServiceContainer.GetActiveUIDocument().Publish(pickState);
                  _optionsHolder.SetHidden(true);
                  // Any exception from picking, including the user cancelling with Esc, makes this
                  // return null, which callers treat as stop.
                  var reference = _uiDocument.Selection.PickObject(ObjectType.PointOnElement,
                        _selectionFilterFactory.CreateFilter(_uiDocument, startPoint, _planeCutter, isSecondPoint),
                        prompt);
                  ServiceContainer.GetActiveUIDocument().Publish(PickState.None);
                  // The picked point is projected onto the plane along the view direction, so
                  // depth along the view does not affect the translation.
                  return _planeCutter.ProjectToPlane(reference.GlobalPoint, _uiDocument.ActiveGraphicalView.ViewDirection);
            }
            catch (Exception)
            {
                  return null;
            }
      }

      private void CacheDocument(UIApplication uiApplication)
      {
            _document = uiApplication.ActiveUIDocument.Document;
            _uiDocument = uiApplication.ActiveUIDocument;
      }

      private void ApplyCommands(IList<IEditCommand> commands)
      {
            _elementMover.MoveCommands(_document, commands);
            // Regenerate so the preview geometry is up to date before the user picks points on it.
            _document.Regenerate();
      }
}
