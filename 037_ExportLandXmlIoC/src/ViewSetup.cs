using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// The view the surfaces are picked in: a 3D view, where the preview shapes are highlighted.
/// </summary>
internal interface ViewSetup
{
    void SwitchTo3DView(UIApplication uiapp);

    void Highlight(ElementId shapeId);
}
