/*
 * Holds the options for drawing split lines and converts them to and from JSON with Newtonsoft,
 * which reads and writes the public properties. CreateDefault supplies the starting values.
 */
using Converters;
using Newtonsoft.Json;
using UltimateTopographyEditTool.Common.EnumsNS;
using HeightMode = UltimateTopographyEditTool.Common.EnumsNS.SplitLineMode; // HeightMode is 161's SplitLineMode under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SplitLineSettings
{
	private double absoluteOffsetV;

	private double relativeOffsetV;

	private HeightMode splitLineModeV;

	private ElevationType elevationTypeV;

	/// <summary>
	/// Because the level id is held as a long, it is written to JSON as a plain number.
	/// </summary>
	private long selectedLevelIdIntegerValueV;

	private CurveKinds drawModeV;

	public double AbsoluteOffset
	{
		get
		{
			return absoluteOffsetV;
		}
		set
		{
			absoluteOffsetV = value;
		}
	}

	public double RelativeOffset
	{
		get
		{
			return relativeOffsetV;
		}
		set
		{
			relativeOffsetV = value;
		}
	}

	public HeightMode SplitLineMode
	{
		get
		{
			return splitLineModeV;
		}
		set
		{
			splitLineModeV = value;
		}
	}

	public ElevationType ElevationType
	{
		get
		{
			return elevationTypeV;
		}
		set
		{
			elevationTypeV = value;
		}
	}

	public long SelectedLevelIdIntegerValue
	{
		get
		{
			return selectedLevelIdIntegerValueV;
		}
		set
		{
			selectedLevelIdIntegerValueV = value;
		}
	}

	public CurveKinds SplitLineDrawMode
	{
		get
		{
			return drawModeV;
		}
		set
		{
			drawModeV = value;
		}
	}

	public SplitLineSettings()
	{
	}

	public SplitLineSettings(double aOffset, double relOffset, HeightMode sMode, ElevationType elType, long id, CurveKinds dMode)
	{
		AbsoluteOffset = aOffset;
		RelativeOffset = relOffset;
		SplitLineMode = sMode;
		ElevationType = elType;
		SelectedLevelIdIntegerValue = id;
		SplitLineDrawMode = dMode;
	}

	public string ToJson()
	{
		return JsonConvert.SerializeObject(this);
	}

	/// <summary>
	/// Newtonsoft builds the object through the public parameterless constructor and then sets the
	/// properties found in the text. A property missing from the JSON keeps its field default (0,
	/// or the enum's zero value), not the CreateDefault value. The JSON literal null yields a null
	/// result.
	/// </summary>
	public static SplitLineSettings FromJson(string json)
	{
		return JsonConvert.DeserializeObject<SplitLineSettings>(json);
	}

	public static SplitLineSettings CreateDefault()
	{
		// Starts with both offsets at zero, Absolute height mode, the internal origin as elevation
		// type, -1 as level id and Line as draw mode.
		return new SplitLineSettings(0.0, 0.0, HeightMode.Absolute, ElevationType.InternalOrigin, -1L, CurveKinds.Line);
	}
}
