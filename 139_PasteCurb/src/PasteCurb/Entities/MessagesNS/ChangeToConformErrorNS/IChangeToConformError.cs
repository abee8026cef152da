using PasteCurb.Entities.Dependency;

namespace PasteCurb.Entities.MessagesNS.ChangeToConformErrorNS
{
    public interface IChangeToConformError : IRevitWarningMessage
    {
    }
}
