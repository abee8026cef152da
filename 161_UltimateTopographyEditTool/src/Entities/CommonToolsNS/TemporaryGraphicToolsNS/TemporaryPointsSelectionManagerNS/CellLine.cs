/*
 * Builds an unbound Revit line for one boundary of a square grid. The line index times the cell
 * size gives a start point on the XY diagonal, and the line type picks whether the line runs along
 * X or along Y.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS
{
    class CellLine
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

        Line CreateLine(int cellSize)
        {
            var startPoint = GetStartPoint(cellSize);
            var direction = GetDirection(cellSize);
            return Line.CreateUnbound(startPoint, direction);
        }

        XYZ GetDirection(int cellSize)
        {
            switch (CellLineType)
            {
                case CellLineType.Column:
                   return XYZ.BasisX;
                
                case CellLineType.Row:
                   return XYZ.BasisY;

                default:
                    // Any line type other than Column or Row has no direction, so construction
                    // fails.
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        XYZ GetStartPoint(int cellSize)
        {
            // For cellSize 10 and index 3 the start is (30, 30, 0). A Column line then runs along
            // X at y = 30, and a Row line runs along Y at x = 30.
            var cellIndodex = cellSize * LineIndex;
            return new XYZ(cellIndodex, cellIndodex, 0);
        }
    }
}
