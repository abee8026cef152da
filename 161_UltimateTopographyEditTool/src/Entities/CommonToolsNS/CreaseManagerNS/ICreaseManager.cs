/*
 * Declares crease handling for a Document passed to Init. The other members rebase, clear or
 * reload creases, refresh the preview and list shown crease ids. They also look creases up by
 * reference, by lying on lines, or by an RTree Rectangle, one rectangle query ignoring elevation.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS
{
    internal interface ICreaseManager
    {
        void Init(Document doc);
        void RebaseCreases(IList<EnvCrease> newCreases);
        IList<Line> GetCreasesAsLines();
        void ClearAll();
        void ResetFromDocument();
        void UpdatePreviewCreases();
        IList<ElementId> GetShowedCreasesIds();
        IHighlightElement GetCreaseFromReference(Reference reference);
        IList<IHighlightElement> GetCreasesLyingOnLines(IList<Line> lines);
        IList<EnvCrease> GetCreasesIntersectRectangle(Rectangle rectangle);
        IList<EnvCrease> GetCreasesIntersectRectangleForgetElevation(Rectangle rectangle);
        IList<EnvCrease> GetAllCreases();
    }
}
