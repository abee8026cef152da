/*
 * Builds an unbounded Revit line for one grid boundary. The line passes through (cellSize ×
 * LineIndex, cellSize × LineIndex, 0) and runs along Y for vertical lines or along X for
 * horizontal ones. Because the start point sits on the diagonal, one formula serves both
 * orientations.
 */
using System;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;

internal class CellLine
{
    public Line Line { get; }
    public int LineIndex { get; }
    public CellLineType CellLineType { get; }

    public CellLine(int lineIndex, int cellSize, CellLineType lineType)
    {
        LineIndex = lineIndex;
        CellLineType = lineType;
        Line = CreateLine(cellSize);
    }

    private Line CreateLine(int cellSize)
    {
        var startPoint = GetStartPoint(cellSize);
        var direction = GetDirection(cellSize);
        return Line.CreateUnbound(startPoint, direction);
    }

    private XYZ GetDirection(int cellSize)
    {
        var type = CellLineType;
        if (type == CellLineType.Vertical)
        {
            return XYZ.BasisY;
        }

        if (type == CellLineType.Horizontal)
        {
            return XYZ.BasisX;
        }

        // Any line type other than Vertical or Horizontal makes the constructor throw.
        throw new ArgumentOutOfRangeException();
    }

    private XYZ GetStartPoint(int cellSize)
    {
        // For example, cellSize 10 and LineIndex 3 give (30, 30, 0), so a vertical line is x = 30
        // and a horizontal line is y = 30.
        var coef = cellSize * LineIndex;
        return new XYZ(coef, coef, 0);
    }
}
