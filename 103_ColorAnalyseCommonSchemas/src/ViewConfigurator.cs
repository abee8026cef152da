using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// Settles the views the analysis shows its surfaces in.
/// </summary>
internal abstract class ViewConfigurator
{
    public abstract void DeleteElementsFromRevit(UIDocument uiDocument, IList<ElementId> elementIds);

    public abstract void OnDisplayStyleChanged(View view);

    public abstract void OnHideCategory(View view);

    public abstract void OnViewInitialized(View view);
}
