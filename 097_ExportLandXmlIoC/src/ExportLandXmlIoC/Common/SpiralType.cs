namespace ExportLandXmlIoC.Common {
	/// <summary>
	/// Spiral kinds, whose lowercase names are written as SpiralXML's spiType attribute values.
	/// </summary>
	public enum SpiralType {
		clothoid,
		bloss,
		cubicParabola,
		sinusoid,
		sineHalfWave,
		japaneseCubic,
		biquadratic
	}
}
