namespace prjUE
{
    /// <summary>
    /// The kinds of adjacent surfaces that the wall layout reads ground lines from, as chosen in its
    /// settings window.
    /// </summary>
    public class VisibilitySettingsBySurfaceType
    {
        public bool useTopo;
        public bool useToposolid;
        public bool useFloor;
        public bool useRoof;
        public bool useStairsRamp;
        public bool useRoad;
        public bool useHardscape;

        public VisibilitySettingsBySurfaceType(bool useTopo, bool useToposolid, bool useFloor, bool useRoof, bool useStairsRamp, bool useRoad, bool useHardscape)
        {
            this.useTopo = useTopo;
            this.useToposolid = useToposolid;
            this.useFloor = useFloor;
            this.useRoof = useRoof;
            this.useStairsRamp = useStairsRamp;
            this.useRoad = useRoad;
            this.useHardscape = useHardscape;
        }
    }
}
