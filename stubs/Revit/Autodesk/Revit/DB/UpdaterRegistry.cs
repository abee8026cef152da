// Stand-in for the host (Revit API): the registry of updaters, their triggers and whether each is enabled.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public static class UpdaterRegistry
    {
        private static readonly HashSet<UpdaterId> _disabled = new HashSet<UpdaterId>();
        private static readonly Dictionary<UpdaterId, List<KeyValuePair<ElementFilter, ChangeType>>> _triggers = new Dictionary<UpdaterId, List<KeyValuePair<ElementFilter, ChangeType>>>();
        private static readonly Dictionary<UpdaterId, IUpdater> _updaters = new Dictionary<UpdaterId, IUpdater>();

        public static void AddTrigger(UpdaterId id, Document document, ElementFilter filter, ChangeType change) => AddTrigger(id, filter, change);

        public static void AddTrigger(UpdaterId id, Document document, ICollection<ElementId> elements, ChangeType change) => AddTrigger(id, new ElementIdSetFilter(elements), change);

        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change)
        {
            if (!_updaters.ContainsKey(id))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is not registered.");
            _triggers[id].Add(new KeyValuePair<ElementFilter, ChangeType>(filter, change));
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

        /// <summary>Stand-in only: the triggers added for an updater.</summary>
        public static IList<KeyValuePair<ElementFilter, ChangeType>> GetTriggers(UpdaterId id) => _triggers.TryGetValue(id, out var list) ? list : new List<KeyValuePair<ElementFilter, ChangeType>>();

        public static bool IsUpdaterEnabled(UpdaterId id) => _updaters.ContainsKey(id) && !_disabled.Contains(id);

        public static bool IsUpdaterRegistered(UpdaterId id) => _updaters.ContainsKey(id);

        public static bool IsUpdaterRegistered(UpdaterId id, Document document) => _updaters.ContainsKey(id);

        public static void RegisterUpdater(IUpdater updater) => RegisterUpdater(updater, false);

        public static void RegisterUpdater(IUpdater updater, bool isOptional)
        {
            var id = updater.GetUpdaterId();
            if (_updaters.ContainsKey(id))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is already registered.");
            _updaters[id] = updater;
            _triggers[id] = new List<KeyValuePair<ElementFilter, ChangeType>>();
        }

        public static void RemoveAllTriggers(UpdaterId id)
        {
            if (_triggers.TryGetValue(id, out var list))
                list.Clear();
        }

        public static void UnregisterUpdater(UpdaterId id)
        {
            if (!_updaters.Remove(id))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is not registered.");
            _triggers.Remove(id);
            _disabled.Remove(id);
        }

        public static void UnregisterUpdater(UpdaterId id, Document document) => UnregisterUpdater(id);
    }
}
