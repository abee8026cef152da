using Autodesk.Revit.DB;

namespace PasteCurb.Entities.ConformToCurveSetterNS
{
    public interface IConformToCurveSetter
    {
        void Init(Document doc);

        void ResetToAll();

        void Set(Element elem);

        void SetIfContains(Element elem);
    }
}
