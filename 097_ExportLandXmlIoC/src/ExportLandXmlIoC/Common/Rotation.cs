namespace ExportLandXmlIoC.Common {
	/// <summary>
	/// Turn direction written to the LandXML rot attribute: counterclockwise or clockwise.
	/// </summary>
	public enum Rotation {
		ccw,
		cw
	}
}
