/// <summary>
/// Holds an outer and inner ProfileLoop, a WallSectionBuilder tag, an index and the wall segments
/// passed to the constructor.
/// </summary>
internal sealed class ProfileGroup
{
	public ProfileLoop Outer;

	public ProfileLoop Inner;

	public WallSectionBuilder Tag;

	public int Index = 0;

	public System.Collections.Generic.List<WallGeometry> Segments = new System.Collections.Generic.List<WallGeometry>();

	public ProfileGroup(System.Collections.Generic.List<WallGeometry> segments)
	{
		Segments = segments;
	}
}
