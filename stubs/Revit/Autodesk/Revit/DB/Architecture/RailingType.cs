// Stand-in for the host (Revit API): the type of a railing: its rails, handrails and balusters.
namespace Autodesk.Revit.DB.Architecture
{
    public class RailingType : ElementType
    {
        public BalusterPlacement BalusterPlacement { get; private set; } = new BalusterPlacement();

        protected override void CopyTo(ElementType copy)
        {
            var railingType = (RailingType)copy;
            railingType.BalusterPlacement = BalusterPlacement.Copy();
            railingType.PrimaryHandRailPosition = PrimaryHandRailPosition;
            railingType.PrimaryHandrailType = PrimaryHandrailType;
            railingType.RailStructure = RailStructure.Copy();
            railingType.SecondaryHandRailPosition = SecondaryHandRailPosition;
            railingType.SecondaryHandrailType = SecondaryHandrailType;
            railingType.TopRailType = TopRailType;
        }

        public HandRailPosition PrimaryHandRailPosition { get; set; } = HandRailPosition.None;

        public ElementId PrimaryHandrailType { get; set; } = ElementId.InvalidElementId;

        public NonContinuousRailStructure RailStructure { get; private set; } = new NonContinuousRailStructure();

        public HandRailPosition SecondaryHandRailPosition { get; set; } = HandRailPosition.None;

        public ElementId SecondaryHandrailType { get; set; } = ElementId.InvalidElementId;

        public ElementId TopRailType { get; set; } = ElementId.InvalidElementId;
    }
}
