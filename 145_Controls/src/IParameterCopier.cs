using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IParameterCopier
{
    /// <summary>
    /// Copies only the listed built-in parameters between the two elements.
    /// </summary>
    void CopyParameters(Element p0, Element p1, IList<BuiltInParameter> p2);
}
