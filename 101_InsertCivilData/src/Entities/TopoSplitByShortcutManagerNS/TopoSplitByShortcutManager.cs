/*
 * Handles an external event that splits topography surfaces one set at a time. On Start it
 * resolves its services, prepares the split view, turns the stored sets into a queue and hands the
 * first set to the per-topo split event. Each Next call hands on one more set. Once the queue is
 * empty, the new-document event is told to finish. Start has to run before any Next, since only
 * Start creates the queue and resolves the services.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.EachTopoSplitEventNS;
using InsertCivilData.Entities.StartNewDocumentEventNS;
using InsertCivilData.Entities.SplitViewManagerNS;
using InsertCivilData.Entities.TopoBordersSorterNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.TopoSplitByShortcutManagerNS
{
    internal class TopoSplitByShortcutManager : IExternalEventHandler
    {
        private ISplitViewManager _splitViewManager;
        private IEachTopoSplitEvent _eachTopoSplitEvent;
        private Queue<(TopographySurface topo, IList<TopoBorder> borders)> _queue;
        private UIDocument _uiDoc;
        private StartSplitMode _mode;
        private IList<(TopographySurface topo, IList<TopoBorder> borders)> _topoSets;

        public TopoSplitByShortcutManager()
        {
            
        }
        
        public void Execute(UIApplication uiApp)
        {
            // The mode comes from SetMode, called just before the event is raised; any value other
            // than Start or Next throws.
            switch (_mode)
            {
                case StartSplitMode.Start:
                    FirstLaunch(uiApp);
                    break;
                case StartSplitMode.Next:
                    ProceedNext();
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
        private void FirstLaunch(UIApplication uiApp)
        {
            // With no sets, nothing is resolved, queued or shown, and the finish step is not
            // reached either.
            if (!_topoSets.Any())
            {
                return;
            }

            InitVariables(uiApp);
            // The view is prepared once, before the first set is handed on.
            PrepareView();
            _queue = CreateQuery(_topoSets);
            ProceedNext();
        }
        private void PrepareView()
        {
            _splitViewManager.SetUIDocumnet(_uiDoc);
            _splitViewManager.SetActiveNewView();
        }

        /// <summary>
        /// Hands on exactly one set per call; the following set waits until Execute runs again in
        /// Next mode. With three sets: Start sends the first, two Next calls send the second and
        /// third, and a third Next finds the queue empty and finishes.
        /// </summary>
        private void ProceedNext()
        {
            if (_queue.Any())
            {
                var queue = _queue.Dequeue();
                ProceedSet(queue);
                return;
            }

            FinishSplitting();
        }

        private void FinishSplitting()
        {
            IoCContainer.ResolveMain<IStartNewDocumentEvent>().Finish();
        }

        private void ProceedSet((TopographySurface topo, IList<TopoBorder> borders) topoWithBorders)
        {
            _eachTopoSplitEvent.Raise(topoWithBorders);

        }

        private void InitVariables(UIApplication uiApp)
        {
            _uiDoc = uiApp.ActiveUIDocument;
          _splitViewManager =IoCContainer.ResolveMain<ISplitViewManager>();
          _eachTopoSplitEvent=IoCContainer.ResolveMain<IEachTopoSplitEvent>();
        }


        /// <summary>
        /// The queue keeps the list's order, so sets are split in the order they were given.
        /// </summary>
        private Queue<(TopographySurface topo, IList<TopoBorder> borders)> CreateQuery(IList<(TopographySurface topo, IList<TopoBorder> borders)> topoSets)
            => new(topoSets);

        public string GetName()
        {
            return "TopoSplitManager";
        }

        public void SetMode(StartSplitMode mode)
        {
            _mode = mode;
        }

        public void SetTopoSets(IList<(TopographySurface topo, IList<TopoBorder> borders)> topoSets)
        {
            _topoSets = topoSets;
        }
    }
}
