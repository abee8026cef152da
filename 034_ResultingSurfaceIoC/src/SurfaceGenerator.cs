namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <inheritdoc />
internal sealed class SurfaceGenerator : INamed
{
    #region Fields

    /// <summary>
    /// Number of the chosen variant, appended to Name so each variant's output gets its own name.
    /// </summary>
    private readonly int _chosenVariant;
    private readonly UIApplication _commandData;
    private bool _isSimpleFileRead;
    private readonly ITriangleFromLinesBuilder _triangleFromLinesBuilder;
    private Document? _positiveDoc;
    private string? _programmerFolder;

    #endregion

    #region Properties

    /// <summary>
    /// The name is the fixed prefix plus the variant number, for example variant 2 gives the prefix
    /// followed by "2".
    /// </summary>
    public string Name => "РезультирующаяПланировка_" + _chosenVariant;

    #endregion
}
