namespace InsertCivilData.Common
{
    /// <summary>
    /// Names of the LandXML nodes and attributes a linked topography is read from: Surfaces/Surface (by its name),
    /// its Definition with the Pnts/P points (by id) and the Faces/F triangles (i="1" marks a hidden face).
    /// </summary>
    internal static class SystemNames
    {
        internal static class Node
        {
            public const string Mat = "Surfaces";
            public const string LandXml = "Surface";
            public const string Model = "Definition";
            public const string Points = "Pnts";
            public const string P = "P";
            public const string Faces = "Faces";
            public const string F = "F";
        }

        internal static class NodeAttribute
        {
            public const string name = "name";
            public const string i = "id";
            public const string IsHolly = "i";
        }
    }
}
