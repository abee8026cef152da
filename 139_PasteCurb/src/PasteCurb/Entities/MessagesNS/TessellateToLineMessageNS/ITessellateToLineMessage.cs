using PasteCurb.Entities.Dependency;

namespace PasteCurb.Entities.MessagesNS.TessellateToLineMessageNS
{
    public interface ITessellateToLineMessage : IRevitWarningMessage
    {
    }
}
