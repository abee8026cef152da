/*
 * Describes an item that can be highlighted or prehighlighted. It exposes its IsHighlighted flag,
 * Type, main element id, topo points and Revit Reference, and can recalculate its points.
 * GetElevation returns a nullable double, so callers must handle null.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS
{
    internal interface IHighlightElement
    { 
        void Highlight();
        void Unhighlight();
        void PreHighlight();
        void RemovePreHighlight();
        bool IsHighlighted { get; }
        TopoHighlightedElementType Type { get; }
        double? GetElevation ();
        ElementId GetMainElemId ();
        IList<TopoPointNS.ITopoPoint> GetTopoPoints ();
        Reference Reference { get; }
        void RecalculatePoints ();
    }
}
