using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ILinkFinder
{
    /// <summary>
    /// Takes bindings for the document.
    /// </summary>
    IList<SelectedEntity> FindLinks(Document p0, IList<ReferenceBinding> p1);
}
