/*
 * Decides whether a sketch edit may start on an element: the element must be valid, and any
 * inserts it hosts must all be instance void cuts. If other inserts remain, they are reported to
 * the user through a Revit failure message whose definition id comes from _guid. RegisterMessage
 * registers that definition, so it is expected to have run before a failure is posted. The message
 * is shown by committing a transaction inside a transaction group and then rolling the group back,
 * so the document is left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InPlaceCutManagerNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class InPlaceCutManager : IInPlaceCutManager
    {
        public bool IsEditSketchPossibleToLaunch(Element elem)
        {
            if (!IsValid(elem))
                return false;

            var result = GetUnssuportedVoids(elem);

            // An empty list means nothing blocks the edit; non-host elements always return an
            // empty list, so they pass.
            if (!result.Any())
                return true;

            ShowErrorMessage(elem.Document, result);

            return false;

        }

        private bool IsValid(Element elem)
        {
            if (elem == null)
                return false;

            return elem.IsValidObject;
        }

        public void RegisterMessage()
        {
            var multiLangService = IoCContainer.ResolveMain<IMultiLangManager>();

            var description = multiLangService.GetValue(MultiLangKey.Sketch_warning_error);

            // Revit accepts new failure definitions only while the application is starting up, so
            // this belongs in startup code.
            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(_guid), FailureSeverity.Error, description);
        }

        private void ShowErrorMessage(Document doc, IList<ElementId> unsupportedElems)
        {
            FailureMessage fm;
            using (var tr = new TransactionGroup(doc))
            {
                tr.Start("s");

                using (var t = new Transaction((doc))) 
                {
                    t.Start("s");

                    fm = new FailureMessage(new FailureDefinitionId(_guid));

                    fm.SetFailingElements(unsupportedElems);

                    // Posting the failure and committing the inner transaction is what brings the
                    // message up; the group rollback afterwards discards that transaction.
                    doc.PostFailure(fm);

                    t.Commit();

                }

                tr.RollBack();
                
            }  
        }

        private IList<ElementId> GetUnssuportedVoids(Element elem)
        {
            if (!(elem is HostObject hostObject))
                return new List<ElementId>();

            // Example: a wall holding a window and a void instance that cuts it returns both here;
            // the subtraction below leaves only the window.
            var allInserts = hostObject.FindInserts(true, true, true, false);

            var cuttingInserts = InstanceVoidCutUtils.GetCuttingVoidInstances(elem);

            return allInserts.Except(cuttingInserts).ToList();
        }

        private Guid _guid = new Guid("47E283BA-26CC-4EF4-B963-53ADB84F9661");
    }
}
