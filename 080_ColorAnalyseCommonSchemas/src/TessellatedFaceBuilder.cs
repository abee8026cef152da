/*
 * A tessellation processor built with only a translator. Its document and element-id fields start
 * unset.
 */
using Autodesk.Revit.DB;

internal sealed partial class TessellatedFaceBuilder : ITessellationProcessor
{
    private readonly IMultilangTranslator _translator;
    private Document _document;
    private ElementId _elementId;

    public TessellatedFaceBuilder(IMultilangTranslator translator)
    {
        _translator = translator;
    }
}
