using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Shifts elements by a fixed offset: Do moves them by the negated offset, MovePositive moves them
/// back.
/// </summary>
internal sealed class XyzOffsetCommand : IRevitCommand
{
    private readonly IList<IElementId> _elementsId;
    private readonly XYZ _basePoint;
    /// <summary>
    /// Never assigned in this class.
    /// </summary>
    private readonly IList<XYZ> _basePointsList;

    public XyzOffsetCommand(IList<IElementId> elementsId, XYZ basePoint)
    {
        _elementsId = elementsId;
        _basePoint = basePoint;
    }

    public string Name => "PasteClip";

    public void Do()
    {
        AppServiceLocator.GetMover().DeNew(_elementsId, _basePoint.Negate());
    }

    public void MovePositive()
    {
        AppServiceLocator.GetMover().DeNew(_elementsId, _basePoint);
    }
}
