using Autodesk.Revit.DB;

internal interface FloorLinker
{
    void AlignToFloor(Toposolid toposolid, Floor floor);
}
