using Autodesk.Revit.UI;
using PasteCurb.Common.DTOClasses;

namespace PasteCurb.Entities.CurbCreatorNS
{
    public interface ICurbCreator
    {
        bool Create(UIApplication uiApp, CurbCreationInfo info);
    }
}
