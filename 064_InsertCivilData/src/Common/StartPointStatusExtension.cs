/*
 * Adds two helpers on StartPointStatus: one returns a Russian label for a node, and one returns
 * the node at the opposite end. Undefined is handled like Start in both: it is labelled "Начало",
 * and its opposite is End. Any value outside the three named members raises
 * ArgumentOutOfRangeException.
 */
using System;
namespace InsertCivilData.Common
{
    internal static class StartPointStatusExtension
    {
        public static string GetNodeName( this StartPointStatus status )
        {
            switch (status)
            {
                case StartPointStatus.Start:
                    return "Начало";
                case StartPointStatus.End:
                    return "Конец";
                case StartPointStatus.Undefined:
                    return "Начало";
                default:
                    throw new ArgumentOutOfRangeException( nameof(status), status, null );
            }
        }

        /// <summary>
        /// Applied twice, Start and End return to themselves, but Undefined becomes End and then
        /// Start.
        /// </summary>
        public static StartPointStatus GetOppositeNode (this StartPointStatus status)
        {
            switch (status)
            {
                case StartPointStatus.Start:
                    return StartPointStatus.End;
                case StartPointStatus.End:
                    return StartPointStatus.Start;
                case StartPointStatus.Undefined:
                    return StartPointStatus.End;
                default:
                    throw new ArgumentOutOfRangeException( nameof(status), status, null );
            }
        }
    }
}
