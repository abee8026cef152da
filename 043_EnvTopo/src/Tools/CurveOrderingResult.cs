using EnvTopo.GeometryEntities;

namespace EnvTopo.Tools
{
    /// <summary>
    /// A line found to continue a chain, with the end of the chain it joins and its orientation there.
    /// </summary>
    public class CurveOrderingResult
    {
        public EnvLine RevitLine { get; }
        public Direction Direction { get; }
        public Place Place { get; }

        public CurveOrderingResult(EnvLine revitLine, Direction direction, Place place)
        {
            RevitLine = revitLine;
            Direction = direction;
            Place = place;
        }

        /// <summary>
        /// The line oriented to run on from the chain: at the last point its start must touch the chain, at the first
        /// point its end; otherwise it is reversed.
        /// </summary>
        public EnvLine GetDirectedLine()
        {
            var checkIndex = Place == Place.LastPoint
                ? (Direction == Direction.BeforeParameter ? 1 : 0)
                : (Direction == Direction.BeforeParameter ? 0 : 1);
            var needsStartAtChain = Place == Place.FirstPoint;
            return needsStartAtChain == (checkIndex == 0) ? RevitLine : RevitLine.CreateReversed();
        }
    }
}
