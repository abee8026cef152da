/// <summary>
/// Curve pair trimmer that declares no members of its own.
/// </summary>
internal sealed class IntersectionHelper : ICurvePairTrimmer
{
}
