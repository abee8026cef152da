/*
 * Decides whether two Revit lines count as the same line.
 */
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.LineComparerNS
{
    public interface ILineComparer
    {
        bool AreSame(Line line1, Line line2);
    }
}
