/// <summary>
/// Implements IGeometryElementFactory by holding an element creator, a curve element checker and a
/// preview renderer, all injected through the constructor and kept read-only.
/// </summary>
internal sealed class SketchCommandExecutor: IGeometryElementFactory
{
	private readonly IElementCreator _elementCreator;

	private readonly CurveElementChecker _curveElementChecker;

	private readonly IPreviewRenderer _previewRenderer;

	public SketchCommandExecutor(IElementCreator elementCreator, CurveElementChecker curveElementChecker, IPreviewRenderer previewRenderer)
	{
		_elementCreator = elementCreator;
		_curveElementChecker = curveElementChecker;
		_previewRenderer = previewRenderer;
	}
}
