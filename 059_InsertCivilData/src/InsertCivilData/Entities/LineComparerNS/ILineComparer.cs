/*
 * Declares a public yes-or-no comparison of two Revit Line objects.
 */
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.LineComparerNS
{
    public interface ILineComparer
    {
        bool AreSame(Line line1, Line line2);
    }
}
