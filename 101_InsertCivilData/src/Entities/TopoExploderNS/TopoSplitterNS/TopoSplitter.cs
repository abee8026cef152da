/*
 * Runs a Revit topography split as a chain of event handlers. Split subscribes to Idling and
 * DocumentChanged. Each handler counts its own calls, acts when the count reaches a set number and
 * then unsubscribes itself. The selected ids are cut to the clipboard on the first idle. On the
 * second idle a paste is posted (below 2024 only) and a click is made at the pick point. Later
 * document changes start one-shot timers that send the paste and finish shortcuts. All progress
 * lives in fields reset by InitVariables, so a new Split call overwrites the state of one still
 * running.
 */
namespace InsertCivilData.Entities.TopoExploderNS.TopoSplitterNS
{
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.DB.Events;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Events;
    using InsertCivilData.Common;
    using InsertCivilData.Entities.ClickerNS;
    using InsertCivilData.Entities.CurrentStateNS;
    using InsertCivilData.Entities.EachTopoSplitEventNS;
    using InsertCivilData.Entities.VersionCheckerNS;
    using InsertCivilData.IoC;
    using System.Collections.Generic;
    using System.Linq;
    using System.Timers;
    using TopoSplitterNS.ShortcutManagerNS;
    using Point = System.Drawing.Point;

    internal class TopoSplitter : ITopoSplitter
    {
        /// <summary>
        /// Matches only TopographySurface elements, so SetTimerForFinish collects only newly added
        /// surfaces from the added ids.
        /// </summary>
        private readonly ElementFilter _topoFilter = new ElementClassFilter(typeof(TopographySurface));
        private readonly IClicker _clicker;
        private readonly IShortcutManager _shortcutManager;
        private readonly ICurrentState _currentState;
        /// <summary>
        /// Worked out once in the constructor; it decides whether StartSplitting posts Revit's
        /// Paste command itself.
        /// </summary>
        private readonly bool _isVersionUnder2024;
        private UIApplication _uiApp;
        private UIDocument _uiDoc;
        /// <summary>
        /// Call counts for the three counting handlers, reset to zero on each Split. Each handler
        /// acts only when its count equals its exact target: 2 for start, 3 for finish, 2 for
        /// paste.
        /// </summary>
        private int _startSplittingCounter;
        private int _finishSketchModeCounter;
        private int _pasteBordersCounter;
        /// <summary>
        /// Shared by both shortcut stages; SetTimerForFinish replaces the instance that
        /// SetTimerForPaste created.
        /// </summary>
        private Timer _timer;
        private Application _app;
        private Point _topoPickPoint;
        private IList<ElementId> _idsToCut;
        private bool _isAddToDeleteList;

        public TopoSplitter(
            IClicker clicker,
            IShortcutManager shortcutManager,
            ICurrentState currentState,
            IVersionChecker versionChecker)
        {
            _clicker = clicker;
            _shortcutManager = shortcutManager;
            _currentState = currentState;
            _isVersionUnder2024 = IsVersionUnder2024(versionChecker);
        }

        /// <summary>
        /// A null version counts as below 2024, so StartSplitting then takes the posted-Paste path.
        /// </summary>
        private bool IsVersionUnder2024(IVersionChecker versionChecker)
        {
            var version = versionChecker.GetVersion();

            if (version is null)
            {
                return true;
            }

            return version < 2024;
        }

        /// <summary>
        /// Only stores arguments, subscribes handlers and sets the first status; the actual work
        /// happens later, inside Revit's events.
        /// </summary>
        public void Split(
            UIApplication uiApp,
            Point topoPickPoint,
            IList<ElementId> idsToCut,
            bool isAddToDeleteList)
        {
            InitVariables(uiApp, topoPickPoint, idsToCut, isAddToDeleteList);
            // Handlers run in the order they were subscribed, so on the first idle CutBorders runs
            // before StartSplitting makes its first, ignored call.
            uiApp.Idling += CutBorders;
            uiApp.Idling += StartSplitting;
            // Both handlers count every document change raised from now on, whatever its source.
            _app.DocumentChanged += SetTimerForPaste;
            _app.DocumentChanged += SetTimerForFinish;
            _currentState.SplitStatus = SplitStatus.CutBorders;
        }

        private void InitVariables(
            UIApplication uiApp,
            Point topoPickPoint,
            IList<ElementId> idsToCut,
            bool isAddToDeleteList)
        {
            _uiApp = uiApp;
            _app = uiApp.Application;
            _uiDoc = uiApp.ActiveUIDocument;
            _startSplittingCounter = 0;
            _finishSketchModeCounter = 0;
            _pasteBordersCounter = 0;
            _topoPickPoint = topoPickPoint;
            _idsToCut = idsToCut;
            _isAddToDeleteList = isAddToDeleteList;
        }

        /// <summary>
        /// Вырезать.
        /// </summary>
        /// <param name="sender">Объект инициировавший событие.</param>
        /// <param name="e">Агрументы события кода 'Прохождение мимо'.</param>
        private void CutBorders(object sender, IdlingEventArgs e)
        {
            // Unsubscribes first so the cut is posted only once. PostCommand only queues the
            // command, and Revit runs it after this handler returns.
            _uiApp.Idling -= CutBorders;
            // Cut acts on the current selection, so the ids must be selected before the command is
            // posted.
            _uiDoc.Selection.SetElementIds(_idsToCut);
            var id = RevitCommandId.LookupPostableCommandId(PostableCommand.CutToClipboard);
            _uiApp.PostCommand(id);
        }

        private void StartSplitting(object sender, IdlingEventArgs e)
        {
            _startSplittingCounter ++;

            // The first call shares its idle with CutBorders and returns. The paste and click
            // happen on the second idle, after the posted cut.
            if (_startSplittingCounter != 2)
            {
                return;
            }

            _uiApp.Idling -= StartSplitting;

            // From 2024 on no Paste is posted here, and the paste comes only from the shortcut
            // that SendPasteShortCut sends.
            if (_isVersionUnder2024)
            {
                var id = RevitCommandId.LookupPostableCommandId(PostableCommand.Paste);
                _uiApp.PostCommand(id);
            }

            _currentState.SplitStatus = SplitStatus.PasteLines;
            // The screen point and 300 are passed to the clicker unchanged.
            _clicker.MakeClick(_topoPickPoint, 300);
        }

        private void SetTimerForPaste(object sender, DocumentChangedEventArgs e)
        {
            _pasteBordersCounter ++;

            // Acts on the second document change after Split. It then unsubscribes and schedules
            // the paste shortcut on a one-shot timer.
            if (_pasteBordersCounter != 2)
            {
                return;
            }

            _currentState.SplitStatus = SplitStatus.FinishSketchMode;
            _app.DocumentChanged -= SetTimerForPaste;
            _timer = new Timer();
            // With AutoReset false, Elapsed fires once, 200 ms after Start. System.Timers.Timer
            // raises it on a thread-pool thread.
            _timer.AutoReset = false;
            _timer.Interval = 200;
            _timer.Elapsed += SendPasteShortCut;
            _timer.Start();
        }

        private void SendPasteShortCut(object sender, ElapsedEventArgs e)
        {
            _timer.Stop();
            _shortcutManager.Paste();
        }

        private void SetTimerForFinish(object sender, DocumentChangedEventArgs e)
        {
            _finishSketchModeCounter++;

            // Acts on the third document change after Split; the added and modified ids of that
            // change are the ones handed on.
            if (_finishSketchModeCounter != 3)
            {
                return;
            }

            _startSplittingCounter = 0;
            _app.DocumentChanged -= SetTimerForFinish;

            if (_isAddToDeleteList)
            {
                // Only added ids go through the topography filter. Modified ids are taken
                // unfiltered, so the list can hold elements of any class.
                var ids = e.GetAddedElementIds(_topoFilter).Concat(e.GetModifiedElementIds()).ToList();
                IoCContainer.ResolveMain<IEachTopoSplitEvent>().AddIdsToDelete(ids);
            }

            // Same one-shot 200 ms pattern as the paste stage, now ending in the finish shortcut.
            _timer = new Timer();
            _timer.AutoReset = false;
            _timer.Interval = 200;
            _timer.Elapsed += SendFinishShortCut;
            _timer.Start();
        }

        private void SendFinishShortCut(object sender, ElapsedEventArgs e)
        {
            _timer.Stop();
            _shortcutManager.Finish();
            // After the finish shortcut, control passes to the split event's ProceedNext, resolved
            // from the container at call time.
            IoCContainer.ResolveMain<IEachTopoSplitEvent>().ProceedNext();
        }
    }
}
