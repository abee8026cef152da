/*
 * Declares DataFromSelection as an empty public class with no members.
 */
using static Autodesk.Revit.DB.SpecTypeId;

namespace VelveRa.Entities.SelectionData
{
    public class DataFromSelection
    {
    }
}
