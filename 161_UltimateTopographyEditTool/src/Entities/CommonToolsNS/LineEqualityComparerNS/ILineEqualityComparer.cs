/*
 * Declares Distinct, which takes a list of lines, each a named begin and end XYZ tuple, and
 * returns a list of the same tuple shape.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.LineEqualityComparerNS
{
    internal interface ILineEqualityComparer
    {
        IList<(XYZ begin, XYZ end)> Distinct(IList<(XYZ begin, XYZ end)> lines);
    }
}
