/*
 * Defines a command class whose Execute only reads the active document and returns Succeeded.
 * Private helpers pair the first level found in the document with an invalid start-triangle id
 * into a SelectionResult.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC.CommandsTest
{
    
    /// <summary>
    /// Has an Execute with the command signature but does not implement IExternalCommand.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class TestCommand
    {
  

        public TestCommand()
        {

        }
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            var doc = commandData.Application.ActiveUIDocument.Document;
            


            return Autodesk.Revit.UI.Result.Succeeded;
            
        }
        

        private SelectionResult GetProfileConstruction(Document document)
        {
            var level = GetNearestLevel(document);
            return new SelectionResult(GetStartTriangleId(document), level, true);
        }

        private Autodesk.Revit.DB.ElementId GetStartTriangleId(Autodesk.Revit.DB.Document document)
        {
            return Autodesk.Revit.DB.ElementId.InvalidElementId;
        }

        private Autodesk.Revit.DB.ElementId GetNearestLevel(Autodesk.Revit.DB.Document document)
        {

            // FirstElementId yields InvalidElementId when the document has no levels, so both ids
            // passed to SelectionResult can be invalid.
            return new Autodesk.Revit.DB.FilteredElementCollector(document)
                .OfClass(typeof(Autodesk.Revit.DB.Level)).FirstElementId();
        }
        
    }
}
