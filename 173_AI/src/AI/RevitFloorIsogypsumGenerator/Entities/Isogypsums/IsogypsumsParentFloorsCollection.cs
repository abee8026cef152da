using System.Collections;
using System.Collections.Generic;
using AI.RevitFloorIsogypsumGenerator.Utils.Extensions;
using Autodesk.Revit.DB;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums
{
    /// <summary>
    /// Представляет коллекцию полов, для которых требуется выполнить
    /// построение изогипс.
    /// </summary>
    public class IsogypsumsParentFloorsCollection
        : IIsogypsumsParentFloorsCollection
    {
        // Согласование модели данных полов и шагов построения.
        private readonly IDictionary<ElementId, double> _floorsSteps =
            new Dictionary<ElementId, double>();

        // Согласование модели данных полов и идентификатора стилей
        // линий.
        private readonly IDictionary<ElementId, ElementId> _floorsLineStyles =
            new Dictionary<ElementId, ElementId>();

        // Согласование модели данных полов и идентификатора отметки
        // отсчета.
        private readonly IDictionary<ElementId, string> _floorsElevationBases =
            new Dictionary<ElementId, string>();

        /// <summary>
        /// Создает новый экземпляр класса
        /// <see cref="IsogypsumsParentFloorsCollection"/>.
        /// </summary>
        public IsogypsumsParentFloorsCollection()
        {
        }

        /// <inheritdoc/>
        public double this[ElementId floorId] =>
            _floorsSteps[floorId];

        /// <inheritdoc/>
        public IEnumerator<ElementId> GetEnumerator()
        {
            // Enumeration order follows the step dictionary's keys.
            return _floorsSteps.Keys.GetEnumerator();
        }

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <inheritdoc/>
        public bool Contains(ElementId floorId) =>
            _floorsSteps.ContainsKey(floorId);

        /// <inheritdoc/>
        public ElementId GetLineStyle(ElementId floorId) =>
            _floorsLineStyles[floorId];

        /// <inheritdoc/>
        public string GetElevationBase(ElementId floorId) =>
            _floorsElevationBases[floorId];

        /// <inheritdoc/>
        public void Add(ElementId floorId, double step, ElementId lineStyle,
            string elevationBaseId)
        {
            // A duplicate floor id throws on the first Add before the other dictionaries change,
            // so the three maps stay consistent.
            _floorsSteps.Add(floorId, step);
            _floorsElevationBases.Add(floorId, elevationBaseId);
            _floorsLineStyles.Add(floorId, lineStyle);
        }
    }
}
