/// <summary>
/// A sealed SplineBase subclass that declares no members of its own.
/// </summary>
internal sealed class SplineSolver : SplineBase
    {
    }
