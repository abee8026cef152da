/*
 * Contract for getting the graphic overrides used for offset elevation curves.
 */
using Autodesk.Revit.DB;
namespace ML.Services;

public interface ISetElevationsOptions
{
    OverrideGraphicSettings GetOffsetElevationModelCurveColor(Document document);
}
