using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ImportCollectorFactory : IViewDataProvider
{
    public ReferenceExportContext GetViewData(View view)
    {
        ElementClassFilter elementClassFilter = new ElementClassFilter(typeof(ImportInstance));

        // 3D views use the element-based context and all other views use the 2D filtered context,
        // both restricted to ImportInstance elements.
        if (view is View3D)
        {
            return new ElementExportContext(view.Document, elementClassFilter);
        }

        return new FilteredExportContext2D(view.Document, elementClassFilter);
    }
}
