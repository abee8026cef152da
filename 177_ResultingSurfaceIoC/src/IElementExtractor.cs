using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Creates document elements from nested line groups in the given view.
/// </summary>
internal interface IElementExtractor
{
    IList<Element> CreateElements(Document document, View view, IList<IList<IList<EnvLine>>> lines);
}
