namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Groups faces by edge relationships.
/// </summary>
internal sealed class EdgeFaceQueries: IFaceGrouper
{
}
