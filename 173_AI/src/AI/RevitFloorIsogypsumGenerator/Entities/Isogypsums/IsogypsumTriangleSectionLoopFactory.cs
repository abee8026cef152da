using System.Collections.Generic;
using System.Linq;
using AI.RevitFloorIsogypsumGenerator.Utils.Extensions;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums
{
    /// <summary>
    /// Представляет фабрику, позволяющую создавать последовательности
    /// разрезов треугольников в единый замкнутый контур.
    /// </summary>
    public class IsogypsumTriangleSectionLoopFactory
        : IIsogypsumTriangleSectionLoopFactory
    {
        /// <summary>
        /// Создает новый экземпляр класса
        /// <see cref="IsogypsumTriangleSectionLoopFactory"/>.
        /// </summary>
        public IsogypsumTriangleSectionLoopFactory()
        {
        }

        /// <inheritdoc/>
        public IEnumerable<IsogypsumTriangleSectionLoop> Create(
            IEnumerable<IsogypsumTriangleSection> sections)
        {
            // The input is copied because joined sections are removed from the list while loops
            // are built.
            var sourceSections = sections.ToList();

            var loops = new List<IsogypsumTriangleSectionLoop>();

            while (CollectionExtensions.IsNotEmpty(sourceSections))
            {
                var loop = new IsogypsumTriangleSectionLoop(
                    sourceSections.First());

                sourceSections.RemoveAt(0);

                // Repeats until no remaining section touches either end of the loop, so a loop
                // takes every chained section.
                while (TryAddSection(loop, sourceSections)) { }

                loops.Add(loop);
            }

            return loops;
        }

        /// <inheritdoc/>
        public IEnumerable<IsogypsumTriangleSectionLoop> Create(
            IEnumerable<IsogypsumTriangleSectionLoop> loops, double tolerance)
        {
            var sourceLoops = loops.ToList();

            var result = new List<IsogypsumTriangleSectionLoop>();

            while (CollectionExtensions.IsNotEmpty(sourceLoops))
            {
                var loop = sourceLoops.First();

                sourceLoops.RemoveAt(0);

                // The loop picked first absorbs touching loops repeatedly; each source loop ends
                // in at most one result.
                while (TryAddSection(loop, sourceLoops, tolerance)) { }

                result.Add(loop);
            }

            return result;
        }

        /// <summary>
        /// Пытается выполнить прикасание отдельного разреза треугольника перечня
        /// разрезов треугольников к концам контуров
        /// <paramref name="loop"/>.
        /// </summary>
        /// <param name="loop">
        /// Контур, к которому требуется присоединить разрез.
        /// </param>
        /// <param name="sections">
        /// Перечень разрезов, которые требуется объединить в контуры.
        /// </param>
        /// <returns>
        /// <c>True</c>: если прикасание произошло.
        /// <c>False</c>: во всех других случаях.
        /// </returns>
        private static bool TryAddSection(
            IsogypsumTriangleSectionLoop loop,
            ICollection<IsogypsumTriangleSection> sections)
        {
            foreach (var section in sections)
            {
                var result = loop.TryAdd(section);
                {
                    if (result)
                    {
                        // Returning right after Remove keeps the foreach from running over a
                        // changed collection.
                        sections.Remove(section);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Пытается выполнить прикасание отдельного контура перечня
        /// разрезов треугольников к концам контуров
        /// <paramref name="loop"/>.
        /// </summary>
        /// <param name="loop">
        /// Контур, к которому требуется присоединить другой контур.
        /// </param>
        /// <param name="loops">
        /// Перечень петель разрезов, которые требуется объединить в контуры.
        /// </param>
        /// <param name="tolerance">
        /// Допустимая длина расстояния между двумя потенциально
        /// касающимися точками разрезов.
        /// </param>
        /// <returns>
        /// <c>True</c>: если прикасание произошло.
        /// <c>False</c>: во всех других случаях.
        /// </returns>
        private static bool TryAddSection(
            IsogypsumTriangleSectionLoop loop,
            ICollection<IsogypsumTriangleSectionLoop> loops, double tolerance)
        {
            foreach (var currentLoop in loops)
            {
                var isAdded = loop.TryAdd(currentLoop, tolerance);
                {
                    if (isAdded)
                    {
                        // Returns at once after Remove, so the modified collection is not
                        // enumerated further.
                        loops.Remove(currentLoop);
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
