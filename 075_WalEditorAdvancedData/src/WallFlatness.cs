using Autodesk.Revit.DB;

namespace WalEditorAdvancedData
{
    /// <summary>
    /// Says which of a wall's top and bottom sides are flat.
    /// </summary>
    public class WallFlatness
    {
        public Wall wall;
        public FlatnessSides flatnessSides;

    }

    public enum FlatnessSides
    {
        TopFlat, BottomFlat, BothFlat,NonFlatSides,
        Top = TopFlat, Bottom = BottomFlat, Both = BothFlat,
        // GetNewOrExistorMixedFi's names: solids on both sides, only bottom ones, only top ones, none.
        TOP_BOT = Both, LEFT0 = Bottom, LEFT1 = Top, NONE = NonFlatSides + 1,
        // RemoverPointsByFlatSide's, PairsCombainer's and WallFlatStateGetter's names.
        Flat = Both, FlatByLeft = Bottom, FlatByRight = Top, NotFlat = NonFlatSides, Defect = Both, Skewness = NonFlatSides
    }
}
