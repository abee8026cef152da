using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

internal interface ILinkFinder
{
    /// <summary>
    /// Takes bindings for the document.
    /// </summary>
    IList<SelectedEntity> FindLinks(Document p0, IList<ReferenceBinding> p1);
}
