// Stand-in for the host (Revit API): the host's register of updaters and their triggers.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class UpdaterRegistry
    {
        private static readonly HashSet<UpdaterId> _disabled = new HashSet<UpdaterId>();
        private static readonly Dictionary<UpdaterId, IUpdater> _updaters = new Dictionary<UpdaterId, IUpdater>();
        private static readonly Dictionary<UpdaterId, List<(ElementFilter Filter, ChangeType Change)>> _triggers = new Dictionary<UpdaterId, List<(ElementFilter, ChangeType)>>();
        public static void AddTrigger(UpdaterId id, Document document, ElementFilter filter, ChangeType change) => AddTrigger(id, filter, change);
        public static void AddTrigger(UpdaterId id, Document document, ICollection<ElementId> elements, ChangeType change) => AddTrigger(id, new ElementIdSetFilter(elements), change);
        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change)
        {
            if (!_updaters.ContainsKey(id))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is not registered.");
            _triggers[id].Add((filter, change));
        }
        public static void DisableUpdater(UpdaterId id)
        {
            if (!_updaters.ContainsKey(id))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is not registered.");
            _disabled.Add(id);
        }
        public static void EnableUpdater(UpdaterId id)
        {
            if (!_updaters.ContainsKey(id))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is not registered.");
            _disabled.Remove(id);
        }
        /// <summary>Stand-in only: the registered updaters, in no order.</summary>
        public static IList<IUpdater> GetRegisteredUpdaters() => _updaters.Values.ToList();
        /// <summary>Stand-in only: the triggers added for an updater.</summary>
        public static IList<(ElementFilter Filter, ChangeType Change)> GetTriggers(UpdaterId id) => _triggers.TryGetValue(id, out var t) ? t.ToList() : new List<(ElementFilter, ChangeType)>();
        public static bool IsUpdaterEnabled(UpdaterId id) => _updaters.ContainsKey(id) && !_disabled.Contains(id);
        public static bool IsUpdaterRegistered(UpdaterId id) => id != null && _updaters.ContainsKey(id);
        public static bool IsUpdaterRegistered(UpdaterId id, Document document) => IsUpdaterRegistered(id);
        public static void RegisterUpdater(IUpdater updater) => RegisterUpdater(updater, false);
        public static void RegisterUpdater(IUpdater updater, bool isOptional)
        {
            var id = updater.GetUpdaterId();
            if (_updaters.ContainsKey(id))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is already registered.");
            _updaters[id] = updater;
            _triggers[id] = new List<(ElementFilter, ChangeType)>();
        }
        public static void RegisterUpdater(IUpdater updater, Document document, bool isOptional) => RegisterUpdater(updater, isOptional);
        public static void RemoveAllTriggers(UpdaterId id)
        {
            if (_triggers.ContainsKey(id))
                _triggers[id].Clear();
        }
        public static void UnregisterUpdater(UpdaterId id)
        {
            _updaters.Remove(id);
            _triggers.Remove(id);
            _disabled.Remove(id);
        }
        public static void UnregisterUpdater(UpdaterId id, Document document) => UnregisterUpdater(id);
    }
}
