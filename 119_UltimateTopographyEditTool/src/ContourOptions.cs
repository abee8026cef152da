/// <summary>
/// Immutable settings for contour creation; every value is fixed in the constructor.
/// </summary>
internal sealed class ContourOptions
{
	private readonly double heightOffset;

	private readonly bool isChain;

	private readonly bool areContoursInTopoSelectable;

	private readonly TopographyEnums.TargetKind contourKind;

	public ContourOptions(TopographyEnums.TargetKind contourKind, bool areContoursInTopoSelectable, bool isChain, double heightOffset)
	{
		this.contourKind = contourKind;
		this.areContoursInTopoSelectable = areContoursInTopoSelectable;
		this.isChain = isChain;
		this.heightOffset = heightOffset;
	}

	public double HeightOffset
	{
		get
		{
			return heightOffset;
		}
	}

	public bool IsChain
	{
		get
		{
			return isChain;
		}
	}

	public bool AreContoursInTopoSelectable
	{
		get
		{
			return areContoursInTopoSelectable;
		}
	}

	public TopographyEnums.TargetKind GetContourKind()
	{
		return contourKind;
	}

	/// <summary>
	/// Edge contours, not selectable within the topo, not chained, zero height offset.
	/// </summary>
	public static ContourOptions CreateEdgeDefault()
	{
		return new ContourOptions(TopographyEnums.TargetKind.Edge, false, false, 0d);
	}
}
