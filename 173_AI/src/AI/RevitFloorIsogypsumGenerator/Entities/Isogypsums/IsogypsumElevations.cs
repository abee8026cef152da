using System.Collections;
using System.Collections.Generic;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums
{
    /// <summary>
    /// Представляет перечень целевых высотных отметок изогипс: от начальной
    /// отметки с заданным шагом до максимальной отметки включительно.
    /// </summary>
    public class IsogypsumElevations : IEnumerable<double>
    {
        private readonly double _initialElevation;
        private readonly double _maxElevation;
        private readonly double _step;

        public IsogypsumElevations(double initialElevation, double maxElevation, double step)
        {
            _initialElevation = initialElevation;
            _maxElevation = maxElevation;
            _step = step;
        }

        /// <summary>
        /// Each elevation is the initial one plus a whole number of steps, so that equal heights of
        /// different triangles come out the same.
        /// </summary>
        public IEnumerator<double> GetEnumerator()
        {
            for (var i = 0; _initialElevation + i * _step <= _maxElevation; i++)
                yield return _initialElevation + i * _step;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
