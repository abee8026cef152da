using Autodesk.Revit.DB;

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
