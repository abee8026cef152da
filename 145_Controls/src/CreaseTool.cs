/*
 * Holds what a crease tool works with: a surface provider, a line updater, a topography binder, an
 * additional-creases store and an R-tree indexer. All five arrive through the constructor and are
 * kept read-only. The document field is the one mutable member, and it starts null.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CreaseTool : ICurveFetcher
{
    readonly ISurfaceProvider surfaceProvider;
    readonly IElementLineUpdater lineUpdater;
    readonly ITopographyBinder topographyBinder;
    readonly IAdditionalCreasesStorage creasesStorage;
    readonly IRTreeIndexer treeIndexer;
    Document document;

    public CreaseTool(ISurfaceProvider provider, IElementLineUpdater updater, ITopographyBinder binder, IAdditionalCreasesStorage storage, IRTreeIndexer indexer) : base()
    {
        surfaceProvider = provider;
        lineUpdater = updater;
        topographyBinder = binder;
        creasesStorage = storage;
        treeIndexer = indexer;
    }
}
