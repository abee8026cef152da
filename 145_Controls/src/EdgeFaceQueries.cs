/// <summary>
/// Groups faces by edge relationships.
/// </summary>
internal sealed class EdgeFaceQueries: IFaceGrouper
{
}
