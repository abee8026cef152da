/*
 * Panel provider that keeps the view handler given to its constructor. Its preview control,
 * document and 3D view start unset.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed partial class ViewPreviewer : IPanelProvider
{
    private readonly IViewHandler _viewHandler;
    private PreviewControl _previewControl;
    private Document _document;
    private View3D _view;

    public ViewPreviewer(IViewHandler viewHandler)
    {
        _viewHandler = viewHandler;
    }
}
