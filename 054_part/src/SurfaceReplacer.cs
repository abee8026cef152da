/*
 * Replaces a topography surface with a rebuilt copy inside a single transaction. AndMove stores
 * the surface and its document. MoveEleme builds a new surface from the old points after passing
 * them through the comparer, has the copier recreate the subregions and pads, records the
 * old-to-new id pair and deletes the old surface. AddOverLap then calls the undo tracker's
 * parameterless Add just before the commit.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SurfaceReplacer : IFailuresProcessingAction
{
    private readonly IElementDurability _elementDurability;
    private readonly ISurfaceCopier _surfaceCopier;
    private readonly IElementsUndo _elementsUndo;
    private readonly IRTreeXYZComparer _xyzComparer;
    private TopographySurface _topographySurface;
    private Document _topoDoc;

    public SurfaceReplacer(IElementDurability elementDurability, ISurfaceCopier surfaceCopier, IElementsUndo elementsUndo,
                           IRTreeXYZComparer xyzComparer)
    {
        _elementDurability = elementDurability;
        _surfaceCopier = surfaceCopier;
        _elementsUndo = elementsUndo;
        _xyzComparer = xyzComparer;
    }

    public TopographySurface AndMove(TopographySurface h)
    {
        // SetTopo must run first, because the transaction and every later step use the stored
        // document and surface.
        SetTopo(h);
        Transaction t = new Transaction(_topoDoc);
        try
        {
            t.Start("Topo - Actions: ");
            var mam = MoveEleme();
            // This runs after MoveEleme has recorded all id pairs and before Commit.
            AddOverLap();
            t.Commit();

            return mam;
        }
        finally
        {
            // Disposing in finally ends the transaction even if a step throws. A started
            // transaction that was not committed is rolled back on disposal, so no partial
            // replacement is kept.
            t.Dispose();
        }

    }

    private void AddOverLap()
    {
        _elementsUndo.Add();
    }

    private TopographySurface MoveEleme()
    {
        var oldPoints = _topographySurface.GetPoints();
        // The points go through the comparer with tolerance 0.00001 before the new surface is
        // built from them.
        var oldFilterPoints = _xyzComparer.InitialiseAndDistinct(oldPoints, 0.00001, true);

        var newTop = TopographySurface.Create(_topoDoc, oldFilterPoints);
        _elementDurability.AsNew(newTop, _topographySurface);

        // Copying must happen before the delete below, because subregions and pads are read from
        // the old surface.
        CopySurface(newTop, _topographySurface);

        _elementsUndo.Add(_topographySurface.Id, newTop.Id);
        _topoDoc.Delete(_topographySurface.Id);

        return newTop;
    }

    private void CopySurface(TopographySurface topoTo, TopographySurface topoFrom)
    {
        _surfaceCopier.ApplySurfaceChanges(topoTo, topoFrom);
    }

    private void SetTopo(TopographySurface topographySurface)
    {
        _topographySurface = topographySurface;
        _topoDoc = topographySurface.Document;
    }
}
