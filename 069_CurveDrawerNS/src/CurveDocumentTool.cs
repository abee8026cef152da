/*
 * Implements IDirectShapeUpdater over a document reference, curve store, curve provider, command
 * helper and element store.
 */
using DB = Autodesk.Revit.DB;

internal sealed class CurveDocumentTool : IDirectShapeUpdater
{
    private DB.Document document;
    private readonly CurveStore curveStore;
    private readonly CurveProvider curveProvider;
    private readonly CommandHelper commandHelper;
    private readonly ICurveElementStore curveElementStore;
}
