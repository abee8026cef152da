/*
 * Keeps fixed lists of name strings for an ISurfaceFinder implementation, along with a nullable
 * document and a small cursor type over a string array; each list is a readonly field built once
 * per instance.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <inheritdoc />
internal sealed class LayerNameCatalog : ISurfaceFinder
{
    #region Fields

    private Document? _doc;

    /// <summary>
    /// The model and main-works lists share their first three entries and differ only in the
    /// fourth.
    /// </summary>
    private readonly IList<string> _modelGroups = new List<string>
    {
        "Name01",
        "Name02",
        "Name03",
        "Name04"
    };

    private readonly IList<string> _mainWorksGroups = new List<string>
    {
        "Name01",
        "Name02",
        "Name03",
        "Name05"
    };

    /// <summary>
    /// Each primary pair begins with the first entry of both group lists, and each tertiary pair
    /// below begins with their third entry.
    /// </summary>
    private readonly IList<string> _primaryPairOne = new List<string> { "Name01", "Name06" };

    private readonly IList<string> _primaryPairTwo = new List<string> { "Name01", "Name07" };

    private readonly IList<string> _primaryPairThree = new List<string> { "Name01", "Name08" };

    private readonly IList<string> _tertiaryPairOne = new List<string> { "Name03", "Name09" };

    private readonly IList<string> _tertiaryPairTwo = new List<string> { "Name03", "Name10" };

    private readonly IList<string> _tertiaryPairThree = new List<string> { "Name03", "Name11" };

    private readonly IList<string> _extraNames = new List<string>
    {
        "Name12",
        "Name13",
        "Name14",
        "Name15",
        "Name16",
        "Name17",
        "Name18"
    };

    #endregion

    #region Nested Types

    /// <summary>
    /// Pairs an array with a starting index; the array is stored by reference, so later changes to
    /// it show through the cursor.
    /// </summary>
    private sealed class StringCursor
    {
        private readonly string[] _items;
        private int _position;

        public StringCursor(string[] items, int position)
        {
            _items = items;
            _position = position;
        }
    }

    #endregion
}
