namespace EnvTopo.GeometryEntities
{
    /// <summary>
    /// Hands out a mesh's ids in order, one sequence each for points, borders and triangles, starting at 1.
    /// </summary>
    public class Counter
    {
        private uint _pointId;
        private uint _borderId;
        private uint _triangleId;

        public uint GetNextPointId() => ++_pointId;

        public uint GetNextBorderId() => ++_borderId;

        public uint GeNextTriangleId() => ++_triangleId;
    }
}
