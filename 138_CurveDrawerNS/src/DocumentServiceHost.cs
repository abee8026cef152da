/*
 * Keeps a Revit document, its sketch options and an options provider on top of
 * DocumentServiceHostBase.
 */
using Autodesk.Revit.DB;

internal sealed class DocumentServiceHost : DocumentServiceHostBase
{
    private Document document;
    private SketchOptions sketchOptions;
    private OptionsProvider optionsProvider;
}
