// Stand-in for the host (Revit API): the in-canvas controls shown over a document's views; it keeps them by id.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class TemporaryGraphicsManager
    {
        private static readonly Dictionary<Document, TemporaryGraphicsManager> Managers = new Dictionary<Document, TemporaryGraphicsManager>();
        private readonly Dictionary<int, InCanvasControlData> _controls = new Dictionary<int, InCanvasControlData>();
        private readonly HashSet<int> _hidden = new HashSet<int>();
        private int _nextId;

        public int AddControl(InCanvasControlData data, ElementId viewId)
        {
            _controls[_nextId] = data;
            return _nextId++;
        }

        /// <summary>Stand-in only: the controls shown, by id.</summary>
        public IReadOnlyDictionary<int, InCanvasControlData> Controls => _controls;

        public IList<int> GetAll() => new List<int>(_controls.Keys);

        public static TemporaryGraphicsManager GetTemporaryGraphicsManager(Document document)
        {
            if (!Managers.TryGetValue(document, out var manager))
                Managers[document] = manager = new TemporaryGraphicsManager();
            return manager;
        }

        public void RemoveControl(int index) => _controls.Remove(index);

        public void UpdateControl(int index, InCanvasControlData data)
        {
            if (_controls.ContainsKey(index))
                _controls[index] = data;
        }

        public void Clear()
        {
            _controls.Clear();
            _hidden.Clear();
        }

        public void SetVisibility(int index, bool isVisible)
        {
            if (isVisible)
                _hidden.Remove(index);
            else if (_controls.ContainsKey(index))
                _hidden.Add(index);
        }

    }
}
