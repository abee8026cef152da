// Stand-in for the host (Revit API): a tag in a view, standing at its head point (its box is that point) and pointing at the elements it tags.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class IndependentTag : Element
    {
        private readonly List<Reference> _taggedReferences = new List<Reference>();

        public static IndependentTag Create(Document document, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ tagHeadPosition)
        {
            var tag = document.AddElement(new IndependentTag
            {
                OwnerViewId = ownerDBViewId,
                HasLeader = addLeader,
                TagMode = tagMode,
                TagOrientation = tagOrientation,
                TagHeadPosition = tagHeadPosition,
                DependsOnId = referenceToTag.ElementId
            });
            tag._taggedReferences.Add(referenceToTag);
            return tag;
        }

        /// <summary>A tag of the given tag type.</summary>
        public static IndependentTag Create(Document document, ElementId tagTypeId, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagOrientation tagOrientation, XYZ tagHeadPosition)
        {
            var tag = Create(document, ownerDBViewId, referenceToTag, addLeader, TagMode.TM_ADDBY_CATEGORY, tagOrientation, tagHeadPosition);
            tag.TypeId = tagTypeId;
            return tag;
        }

        public IList<Reference> GetTaggedReferences() => _taggedReferences.ToList();

        public bool HasLeader { get; set; }

        /// <summary>Stand-in only: where the leader bends.</summary>
        public XYZ LeaderElbow { get; private set; }

        /// <summary>Stand-in only: where the leader ends on each tagged reference.</summary>
        public XYZ LeaderEnd { get; private set; }

        public LeaderEndCondition LeaderEndCondition { get; set; } = LeaderEndCondition.Attached;

        public void SetLeaderElbow(Reference referenceTagged, XYZ pntElbow) => LeaderElbow = pntElbow;

        public void SetLeaderEnd(Reference referenceTagged, XYZ pntEnd) => LeaderEnd = pntEnd;

        public XYZ TagHeadPosition
        {
            get => (Location as LocationPoint)?.Point;
            set => Location = new LocationPoint(value);
        }

        public TagMode TagMode { get; private set; }

        public TagOrientation TagOrientation { get; set; }
    }
}
