/// <summary>
/// Holds the literal/length tree and the distance tree that BuildTrees builds together.
/// </summary>
internal sealed class TreePair
{
	internal HuffmanTree Literals;
	internal HuffmanTree Distances;
}
