namespace Converters {
	/// <summary>
	/// Lists the three surface positions: top, bottom or a single surface.
	/// </summary>
	internal enum SurfacePosition {
		Top,
		Bottom,
		Single
	}
}
