// Stand-in for the host (Revit API): the host's register of updaters and their triggers.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public static class UpdaterRegistry
    {
        private static readonly Dictionary<UpdaterId, IUpdater> _updaters = new Dictionary<UpdaterId, IUpdater>();
        private static readonly HashSet<UpdaterId> _disabled = new HashSet<UpdaterId>();
        private static readonly Dictionary<UpdaterId, List<(ElementFilter Filter, ChangeType Change)>> _triggers = new Dictionary<UpdaterId, List<(ElementFilter, ChangeType)>>();
        private static readonly List<(UpdaterId First, UpdaterId Second)> _executionOrder = new List<(UpdaterId, UpdaterId)>();
        public static void AddTrigger(UpdaterId id, Document document, ElementFilter filter, ChangeType change) => AddTrigger(id, filter, change);
        public static void AddTrigger(UpdaterId id, Document document, ICollection<ElementId> elements, ChangeType change) => AddTrigger(id, new ElementIdSetFilter(elements), change);
        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change)
        {
            lock (_updaters)
            {
                if (!_updaters.ContainsKey(id))
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is not registered.");
                _triggers[id].Add((filter, change));
            }
        }
        public static void DisableUpdater(UpdaterId id)
        {
            lock (_updaters)
            {
                if (!_updaters.ContainsKey(id))
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is not registered.");
                _disabled.Add(id);
            }
        }
        public static void EnableUpdater(UpdaterId id)
        {
            lock (_updaters)
                _disabled.Remove(id);
        }
        /// <summary>Stand-in only: the registered updaters, in no order.</summary>
        public static IList<IUpdater> GetRegisteredUpdaters()
        {
            lock (_updaters)
                return _updaters.Values.ToList();
        }
        /// <summary>Stand-in only: the triggers added for an updater.</summary>
        public static IList<(ElementFilter Filter, ChangeType Change)> GetTriggers(UpdaterId id)
        {
            lock (_updaters)
                return _triggers.TryGetValue(id, out var t) ? t.ToList() : new List<(ElementFilter, ChangeType)>();
        }
        public static bool IsUpdaterEnabled(UpdaterId id)
        {
            lock (_updaters)
                return IsUpdaterRegistered(id) && !_disabled.Contains(id);
        }
        public static bool IsUpdaterRegistered(UpdaterId id)
        {
            lock (_updaters)
                return id != null && _updaters.ContainsKey(id);
        }
        public static bool IsUpdaterRegistered(UpdaterId id, Document document) => IsUpdaterRegistered(id);
        public static void RegisterUpdater(IUpdater updater) => RegisterUpdater(updater, false);
        public static void RegisterUpdater(IUpdater updater, bool isOptional)
        {
            var id = updater.GetUpdaterId();
            lock (_updaters)
            {
                if (_updaters.ContainsKey(id))
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is already registered.");
                _updaters[id] = updater;
                _triggers[id] = new List<(ElementFilter, ChangeType)>();
            }
        }
        public static void RegisterUpdater(IUpdater updater, Document document, bool isOptional) => RegisterUpdater(updater, isOptional);
        public static void RegisterUpdater(IUpdater updater, Document document) => RegisterUpdater(updater, false);
        public static IList<UpdaterInfo> GetRegisteredUpdaterInfos()
        {
            lock (_updaters)
                return _updaters.Values.Select(u => new UpdaterInfo(u)).ToList();
        }
        /// <summary>Stand-in only: triggers are not kept per document, so this clears the updater's triggers.</summary>
        public static void RemoveDocumentTriggers(UpdaterId id, Document document) => RemoveAllTriggers(id);
        public static void RemoveAllTriggers(UpdaterId id)
        {
            lock (_updaters)
                if (_triggers.ContainsKey(id))
                    _triggers[id].Clear();
        }
        /// <summary>The first updater runs before the second when both are triggered by one change.</summary>
        public static void SetExecutionOrder(UpdaterId first, UpdaterId second)
        {
            lock (_updaters)
            {
                if (!_updaters.ContainsKey(first) || !_updaters.ContainsKey(second))
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is not registered.");
                _executionOrder.Add((first, second));
            }
        }
        public static void UnregisterUpdater(UpdaterId id)
        {
            lock (_updaters)
            {
                _updaters.Remove(id);
                _triggers.Remove(id);
                _disabled.Remove(id);
            }
        }
        public static void UnregisterUpdater(UpdaterId id, Document document) => UnregisterUpdater(id);
    }
}
