using System.Collections;
using System.Collections.Generic;
using AI.RevitFloorIsogypsumGenerator.Utils.Extensions;
using Autodesk.Revit.DB;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums
{
    /// <summary>
    /// Представляет коллекцию кривых изогипс для соответствующей
    /// целевой высотной отметки.
    /// </summary>
    public class IsogypsumsCollection
        : IEnumerable<Curve>
    {
        /// <summary>
        /// The sequence is stored as given and may be lazy, so each enumeration evaluates it anew.
        /// </summary>
        private readonly IEnumerable<Curve> _isogypsums;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly double _elevation;

        /// <summary>
        /// Создает новый экземпляр класса
        /// <see cref="IsogypsumsCollection"/>.
        /// </summary>
        /// <param name="isogypsums">
        /// Перечень кривых, которые представляют изогипсы.
        /// </param>
        /// <param name="elevation">
        /// Целевая высотная отметка этой изогипсы.
        /// </param>
        public IsogypsumsCollection(
            IEnumerable<Curve> isogypsums, double elevation)
        {
            _elevation = elevation;
            _isogypsums = isogypsums;
        }

        /// <summary>
        /// Получает целевую высотную отметку заданной зоны изогипсы.
        /// </summary>
        public double Elevation => _elevation;

        /// <summary>
        /// Возвращает перечислитель, который перебирает коллекцию.
        /// </summary>
        /// <returns>
        /// Объект <see cref="IEnumerator"/> для коллекции.
        /// </returns>
        public IEnumerator<Curve> GetEnumerator() =>
            _isogypsums.GetEnumerator();

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
