/*
 * Keeps one value of each of seven settings types for a session, each in a private field behind a
 * getter and setter that do no checks, copying or defaulting. A getter returns its type's default
 * until its setter has run, and any caller can replace a value at any time. The accessor names,
 * not the types, pair each value: GetColors returns the ElevationSettings2 and GetLayers returns
 * the ContourOptions.
 */
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed class SessionState
{
    private ElevationSettings3 _coreData;
    private ElevationOrigin _options;
    private ElevationSettings2 _colors;
    private AddLinesOptions _lineStyles;
    private ContourOptions _layers;
    private FaceElevationOptions _views;
    private SplitLineSettings _patterns;

    public ElevationSettings3 GetCoreData()
    {
        return _coreData;
    }

    public void SetCoreData(ElevationSettings3 coreData)
    {
        _coreData = coreData;
    }

    public ElevationOrigin GetOptions()
    {
        return _options;
    }

    public void SetOptions(ElevationOrigin options)
    {
        _options = options;
    }

    public ElevationSettings2 GetColors()
    {
        return _colors;
    }

    public void SetColors(ElevationSettings2 colors)
    {
        _colors = colors;
    }

    public AddLinesOptions GetLineStyles()
    {
        return _lineStyles;
    }

    public void SetLineStyles(AddLinesOptions lineStyles)
    {
        _lineStyles = lineStyles;
    }

    public ContourOptions GetLayers()
    {
        return _layers;
    }

    public void SetLayers(ContourOptions layers)
    {
        _layers = layers;
    }

    public FaceElevationOptions GetViews()
    {
        return _views;
    }

    public void SetViews(FaceElevationOptions views)
    {
        _views = views;
    }

    public SplitLineSettings GetPatterns()
    {
        return _patterns;
    }

    public void SetPatterns(SplitLineSettings patterns)
    {
        _patterns = patterns;
    }
}
