/*
 * Holds the four extraction choices: selection mode, line style string, extraction mode and the
 * primary-contours flag. Newtonsoft.Json converts them to and from JSON. Serialization writes the
 * public properties. Deserialization has to go through the constructor, because the class has no
 * parameterless one.
 */
using EnvExtractSurfaceContours.Common;
using Newtonsoft.Json;

internal sealed class ExtractionOptions
{
  private Converters.ContourSelectionMode _selectionType;
  private string _lineStyleGuid;
  private ExtractMode _extractMode;
  private bool _primaryContoursOnly;

  public ExtractionOptions(Converters.ContourSelectionMode selectionType, string lineStyleGuid, ExtractMode extractMode, bool primaryContoursOnly)
  {
    SelectionType = selectionType;
    LineStyleGuid = lineStyleGuid;
    ExtractMode = extractMode;
    PrimaryContoursOnly = primaryContoursOnly;
  }

  public Converters.ContourSelectionMode SelectionType
  {
    get => _selectionType;
    set => _selectionType = value;
  }

  public string LineStyleGuid
  {
    get => _lineStyleGuid;
    set => _lineStyleGuid = value;
  }

  public ExtractMode ExtractMode
  {
    get => _extractMode;
    set => _extractMode = value;
  }

  public bool PrimaryContoursOnly
  {
    get => _primaryContoursOnly;
    set => _primaryContoursOnly = value;
  }

  public string ToJson()
  {
    return JsonConvert.SerializeObject(this);
  }

  public static ExtractionOptions FromJson(string serializedString)
  {
    // With no parameterless constructor, Json.NET calls the public constructor and matches its
    // parameters to JSON property names, ignoring case.
    return JsonConvert.DeserializeObject<ExtractionOptions>(serializedString);
  }

  public static ExtractionOptions CreateDefault()
  {
    // The defaults are Element selection, an empty line style string, ChainOfLines mode and
    // primary contours only.
    return new ExtractionOptions(Converters.ContourSelectionMode.Element, string.Empty, ExtractMode.ChainOfLines, true);
  }
}
