/*
 * Holds one immutable set of contour settings: a selection mode, a flag for whether contours in
 * the topo are selectable, a chain flag and a height offset. The constructor fixes them, and they
 * are read back through three properties and GetContourKind.
 */
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed class ContourOptions
{
	private readonly double heightOffset;

	private readonly bool isChain;

	private readonly bool areContoursInTopoSelectable;

	private readonly UltimateTopographyEditTool.Common.EnumsNS.SurfaceFromEdgeSelectionMode contourKind;

	public ContourOptions(UltimateTopographyEditTool.Common.EnumsNS.SurfaceFromEdgeSelectionMode contourKind, bool areContoursInTopoSelectable, bool isChain, double heightOffset)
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

	public UltimateTopographyEditTool.Common.EnumsNS.SurfaceFromEdgeSelectionMode GetContourKind()
	{
		return contourKind;
	}

	/// <summary>
	/// Returns preset options using Edge mode, with contours not selectable, no chain and a zero
	/// height offset.
	/// </summary>
	public static ContourOptions CreateEdgeDefault()
	{
		return new ContourOptions(UltimateTopographyEditTool.Common.EnumsNS.SurfaceFromEdgeSelectionMode.Edge, false, false, 0d);
	}
}
