using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PasteCurb.Common.DTOClasses;

namespace PasteCurb.Entities.CurbCreatorNS.RailingCreatorNS
{
    public interface IRailingCreator
    {
        Element Create(RailingCreationOptions options);

        void OffsetRailing(Railing railing, ProfileInfoPair pair);
    }
}
