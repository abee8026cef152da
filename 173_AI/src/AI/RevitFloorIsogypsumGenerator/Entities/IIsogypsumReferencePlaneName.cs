#if REVIT2021
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB;
#endif

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    public interface IIsogypsumReferencePlaneName
    {
        string GetName(Document document, double elevation);
    }
}
