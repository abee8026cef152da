/*
 * Implements IDocumentCleaner around one in-sketch-mode mark storage. The constructor replaces the
 * field's default! placeholder with the injected storage.
 */
using CurveDrawerNS.Entities.Storages.InSketchModeMarkStorageNS;

internal sealed class InSketchModeMarkHandler: IDocumentCleaner
{
	private readonly IInSketchModeMarkStorage _inSketchModeMarkStorage = default!;

	public InSketchModeMarkHandler(IInSketchModeMarkStorage inSketchModeMarkStorage)
	{
		_inSketchModeMarkStorage = inSketchModeMarkStorage;
	}
}
