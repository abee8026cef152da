/*
 * Test command: the user picks an edge, its curve goes to a curve processor, and after one more
 * pick on an element the processor's operations are unfrozen. StartWorkflow fills the document
 * fields that the other steps read, and EndWorkflow clears them in all cases. Errors are shown in
 * a dialog, and the command still reports success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;


namespace CurveDrawerNS.TestExternalCommandsNS
{
    [Transaction(TransactionMode.Manual)]
    public partial class DirectContextForCurveFormReference : IExternalCommand
    {
        private Document _document;
        private UIDocument _uiDocument;
        private UIApplication _uiApplication;
        private Selection _selection;

        public DirectContextForCurveFormReference()
        {
        }


        public Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            try
            {
                StartWorkflow(commandData);
                DoActions();
            }
            catch (Exception ex)
            {
                // The exception's message is both the dialog title and its main instruction, and
                // the stack trace is the content.
                new TaskDialog(ex.Message) { MainInstruction = ex.Message, MainContent = ex.StackTrace }.Show();
            }
            finally 
            {
                EndWorkflow();
            }
            return Result.Succeeded; 
        }


        private void DoActions() 
        {
            var curve = GetCurve();
            // An edge pick that was cancelled, failed or gave no edge ends the run quietly.
            if (curve == null) { return; }
            var createdElement = CreateCurveProcessor(curve);
            if (createdElement == null) { return; }
            
            // This pick's result is not used; the call only waits until the user picks a point on
            // an element or cancels, and any error there is ignored.
            PickCurveForceness();
            
            UnfreezeOperations(createdElement);
        }


        private void PickCurveForceness() 
        {
            try
            {
                _selection.PickObject(ObjectType.PointOnElement);
            } catch(Exception) 
            {
                
            }
        }

        private void UnfreezeOperations(CurveProcessor curveProcessor)
        {
            curveProcessor.UnfreezeOperations();
        }


        private void StartWorkflow(ExternalCommandData commandData)
        {
            _uiApplication = commandData.Application;
            _uiDocument = _uiApplication.ActiveUIDocument;
            _document = _uiDocument.Document;
            _selection = _uiDocument.Selection;
        }

        /// <summary>
        /// Forgets the session's document; safe after a failed start.
        /// </summary>
        private void EndWorkflow()
        {
            _uiApplication = null;
            _uiDocument = null;
            _document = null;
            _selection = null;
        }

        private CurveProcessor CreateCurveProcessor(Curve curve)
        {
            return new CurveProcessor(_uiApplication, curve);
        }

        private Curve GetCurve()
        {
            try
            {
                // PickObject throws when the user cancels, and the catch turns that and any other
                // failure into null.
                Reference reference = _selection.PickObject(ObjectType.Edge);
                Element edgeElement = _document.GetElement(reference.ElementId);
                // A geometry object that is not an Edge gives null here, and then no curve is
                // returned.
                Edge edge = edgeElement.GetGeometryObjectFromReference(reference) as Edge;
                return edge?.AsCurve();
            }
            catch
            {
                return null;
            }
        }          
    }
}
