/*
 * Contract that saves a FloorPreparationState into a Document and loads it back.
 */
using Autodesk.Revit.DB;

internal interface IFloorPreparer
{
    void Save(Document document, FloorPreparationState state);

    FloorPreparationState Load(Document document);
}
