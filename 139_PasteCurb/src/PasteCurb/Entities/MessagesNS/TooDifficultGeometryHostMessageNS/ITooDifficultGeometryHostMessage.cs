using PasteCurb.Entities.Dependency;

namespace PasteCurb.Entities.MessagesNS.TooDifficultGeometryHostMessageNS
{
    public interface ITooDifficultGeometryHostMessage : IRevitWarningMessage
    {
    }
}
