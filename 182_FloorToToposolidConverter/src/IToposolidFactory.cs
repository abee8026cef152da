using Autodesk.Revit.DB;

internal interface IToposolidFactory
{
    Toposolid Create(Document document, FloorData floor);
}
