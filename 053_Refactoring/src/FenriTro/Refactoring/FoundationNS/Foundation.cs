/*
 * Builds a wall's foundation outline as a closed rectangle of four 3D curves and draws a filled
 * region from Frame2D in an elevation view. The constructor reads the wall's foundation and its
 * type thickness, raises the given curve's ends to the level elevation plus the wall's height or
 * depth offset, and hangs a rectangle below them as deep as the footing. Frame2D starts empty and
 * is only read by Draw, so it has to be filled elsewhere before drawing.
 */
namespace FenriTro.Refactoring.FoundationNS;

using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

public class Foundation
{
    private Document _currentDocument;

    private WallFoundation _foundation;

    private WallFoundationType _foundationType;
    private double _footingThickness;

    public List<Curve> Frame3D;
    public List<Curve> Frame2D;

    public Foundation(Wall wall, Curve correctCurveReference)
    {
        _foundation = null;
        _foundationType = null;
        Frame3D = new List<Curve>();
        Frame2D = new List<Curve>();
        _currentDocument = wall.Document;
        _foundation = wall.GetWallFoundation();

        // A wall without a foundation leaves both frames empty and _foundationType null.
        if (_foundation == null)
            // Если не имеет, до пропуск этой стены
            return;

        _foundationType = (WallFoundationType)_currentDocument.GetElement(_foundation.GetTypeId());
        // The footing thickness, read in internal units, sets the rectangle's depth.
        _footingThickness = _foundationType.get_Parameter(BuiltInParameter.FOUNDATION_THICKNESS).AsDouble();
        ComputeCurvesForWallRectangle(wall, correctCurveReference, _footingThickness);
    }

    private void ComputeCurvesForWallRectangle(Wall wall, Curve curve, double footingThickness)
    {
        // Получите кривую для стены
        var firstPoint = curve.ToiCurve().StartPoint();
        var finalPoint = curve.ToiCurve().EndPoint();
        GetFrames(wall, ref firstPoint, ref finalPoint);

        // Добавьте промежуточные точки для получения прямоугольника
        var firstPointHere = firstPoint;
        // The top edge sits at the raised ends and the bottom edge is lower by the footing
        // thickness; for level 0, offset -1.5 and thickness 0.5, the top is at -1.5 and the bottom
        // at -2.0.
        var secondPointHere = firstPoint.ZUpp(firstPoint.Z - footingThickness);
        var thirdPointHere = finalPoint.ZUpp(finalPoint.Z - footingThickness);
        var fourthPointHere = finalPoint;

        // The four curves run down, along the bottom, up and back along the top, which closes the
        // loop at firstPointHere.
        Frame3D.Add(new iCurve(firstPointHere, secondPointHere, (Document)null, 0.0001).C);
        Frame3D.Add(new iCurve(secondPointHere, thirdPointHere, (Document)null, 0.0001).C);
        Frame3D.Add(new iCurve(thirdPointHere, fourthPointHere, (Document)null, 0.0001).C);
        Frame3D.Add(new iCurve(fourthPointHere, firstPointHere, (Document)null, 0.0001).C);
    }

    private static void GetFrames(Wall wall, ref XYZ firstCurvePoint, ref XYZ secondCurvePoint)
    {
        // Получите весь документ
        var doc = wall.Document;

        // Извлеките фактический уровень стены
        var level = (Level)doc.GetElement(wall.LevelId);
        var levelElevation = level.ProjectElevation;

        // The curve ends are placed at the level elevation plus the wall's height/depth offset
        // parameter.
        var restrictionOffset =
            wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_OR_DEPTH_OFFSET).AsDouble();

        // Both ends get the same Z, so the top edge is horizontal whatever the Z values of the
        // input curve.
        firstCurvePoint = firstCurvePoint.ZUpp(levelElevation + restrictionOffset);
        secondCurvePoint = secondCurvePoint.ZUpp(levelElevation + restrictionOffset);
    }


    public ElementId Draw(UIDocument uidoc, FailureHandlingOptions failOpt, ViewSection elevationView,
        bool isXYChange)
    {
        // Frame2D, not Frame3D, is passed together with the foundation type, which is null for a
        // wall without a foundation.
        var result = FilledRegionCreator.CreateFilledRegion(uidoc, elevationView, Frame2D, isXYChange, _foundationType);
        return result;
    }
}
