/*
 * Extension methods on StartPointStatus that give a node's name and its opposite. Undefined
 * behaves as Start in both: it is named "Start" and its opposite is End, so
 * GetOppositeNode(Undefined).GetNodeName() gives "End". Values outside the three cases throw
 * ArgumentOutOfRangeException.
 */
using System;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Common
{
    /// <summary>
    /// Расширение для <see cref="StartPointStatus"/>
    /// </summary>
    internal static class StartPointStatusExtension
    {
        /// <summary>
        /// Вернуть наименование в графе в зависимости от типа <see cref="StartPointStatus"/>
        /// </summary>
        public static string GetNodeName(this StartPointStatus status)
        {
            switch (status)
            {
                case StartPointStatus.Start:
                    return "Start";
                case StartPointStatus.End:
                    return "End";
                // Undefined shares Start's name, so callers can't tell the two apart from the
                // returned string.
                case StartPointStatus.Undefined:
                    return "Start";
                default:
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }

        /// <summary>
        /// Вернуть противоположный граф в зависимости от типа <see cref="StartPointStatus"/>
        /// </summary>
        public static StartPointStatus GetOppositeNode(this StartPointStatus status)
        {
            // For Undefined, applying this mapping twice gives Start, not Undefined.
            switch (status)
            {
                case StartPointStatus.Start:
                    return StartPointStatus.End;
                case StartPointStatus.End:
                    return StartPointStatus.Start;
                case StartPointStatus.Undefined:
                    return StartPointStatus.End;
                default:
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }
    }
}
