using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IParameterCopier
{
    /// <summary>
    /// Copies only the listed built-in parameters between the two elements.
    /// </summary>
    void CopyParameters(Element p0, Element p1, IList<BuiltInParameter> p2);
}
