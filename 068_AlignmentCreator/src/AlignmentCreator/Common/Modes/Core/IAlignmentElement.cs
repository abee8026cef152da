using System;
using Autodesk.Revit.DB;
using AlignmentCreator.Common.Data.Enums;

namespace AlignmentCreator.Common.Modes.Core
{
    /// <summary>
    /// An element of the alignment that the edit mode selects and moves: a control point, a vertex
    /// point or a segment.
    /// </summary>
    public interface IAlignmentElement
    {
        Guid GetGuid();

        XYZ GetPosition();

        AlignmentElementType GetType();

        DirectShape GetElement();

        bool IsHighlighted();
    }
}
