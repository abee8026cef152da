using System.Collections.Generic;

namespace PlantingAreaSchedule.PublicClasses
{
    /// <summary>
    /// What a type copy did: the copied types' names and the messages collected on the way.
    /// </summary>
    public class ElementTypeCopierResult
    {
        private readonly IList<string> copiedUniqueIds;

        public ElementTypeCopierResult(IList<string> copiedUniqueIds, string errors)
        {
            this.copiedUniqueIds = copiedUniqueIds;
            Errors = errors;
        }

        public string Errors { get; }

        public IList<string> GetCopiedUniqueIds() => copiedUniqueIds;
    }
}
