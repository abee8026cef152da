using Autodesk.Revit.DB;

internal interface ICenterCalculator
{
    XYZ CalculateCenter(Toposolid toposolid);
}
