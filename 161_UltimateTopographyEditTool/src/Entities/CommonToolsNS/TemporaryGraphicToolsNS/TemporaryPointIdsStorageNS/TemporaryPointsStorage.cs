using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS
{
    /// <summary>
    /// The temporary graphic points shown now, in the order they were added. While temporary mode
    /// is on, the points added are marked temporary, and RemoveTemporaryPoints deletes those.
    /// </summary>
    internal class TemporaryPointsStorage : ITemporaryPointsStorage
    {
        private readonly List<TemporaryGraphicTopoPoint> _points = new List<TemporaryGraphicTopoPoint>();
        private bool _isTemporaryMode;

        public void Init()
        {
            _points.Clear();
            _isTemporaryMode = false;
        }

        public void Add(TemporaryGraphicTopoPoint point)
        {
            if (_isTemporaryMode)
                point.SetIsTemporary(true);
            if (!_points.Contains(point))
                _points.Add(point);
        }

        /// <summary>
        /// Only forgets the point: a point's Delete removes its graphic and then calls this.
        /// </summary>
        public void Remove(TemporaryGraphicTopoPoint point) => _points.Remove(point);

        public void RemoveAll()
        {
            foreach (var point in _points.ToList())
                point.Delete();
            _points.Clear();
        }

        public void UpdateAll() => _points.ForEach(p => p.Update());

        public IList<TemporaryGraphicTopoPoint> GetTemporaryPoints() => _points.ToList();

        public void SetTemporaryMode(bool value) => _isTemporaryMode = value;

        public void RemoveTemporaryPoints()
        {
            foreach (var point in _points.Where(p => p.IsTemporary).ToList())
                point.Delete();
        }

        public void SetVisibility(bool isVisible) => _points.ForEach(p => p.SetVisibility(isVisible));
    }
}
