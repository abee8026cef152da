/*
 * Decides whether the sketch of a Revit element may be edited, and if not, briefly shows a warning
 * that highlights the elements in the way. A host element is blocked when it has inserts that are
 * not in-place void cuts. The warning is shown by posting a failure inside a transaction group
 * that is then rolled back, so no model change is kept. RegisterMessage must have run before any
 * warning is posted, because the failure id used for posting is created there.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InPlaceCutManagerNS;

internal class InPlaceCutManager : IInPlaceCutManager
    {
        /// <summary>
        /// Returns false for a null or deleted element, and also when GetUnssuportedVoids finds any
        /// inserts, in which case the warning is shown first; elements that are not hosts always
        /// pass.
        /// </summary>
        public bool IsEditSketchPossibleToLaunch(Element elem)
        {
            if (!IsValid(elem))
            {
                return false;
            }

            var unsupportedElems = GetUnssuportedVoids(elem);

            if (unsupportedElems.Any())
            {    
                ShowErrorMessage(elem.Document, unsupportedElems);
                return false;
            }

            return true;
        }

        private bool IsValid(Element elem)
        {
            if (elem is null)
            {
                return false;
            }

            return elem.IsValidObject;
        }

        public void RegisterMessage()
        {
            var mes = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.MessageOnEditSketchPossibleWarning);
            // Registers the warning text under the fixed _guid so that ShowErrorMessage can post a
            // FailureMessage with the same FailureDefinitionId.
            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(_guid), FailureSeverity.Warning, mes);
        }

        private Guid _guid = new Guid("8c72673d-2307-45e9-8fd7-b75831e4fd7b");
        
        private void ShowErrorMessage(Document doc, IList<ElementId> unsupportedElems)
        {
            // The inner transaction has to commit so that Revit processes the posted failure and
            // displays it, while rolling back the outer group undoes that transaction, leaving the
            // document unchanged.
            using (var tg = new TransactionGroup(doc))
            {
                tg.Start("Changing cursor display");
                    using (var t = new Transaction(doc))
                    {
                          t.Start("Priview");

                          var id = new FailureDefinitionId(_guid);
                          var message = new FailureMessage(id);
                          message.SetFailingElements(unsupportedElems);
                          doc.PostFailure(message);
                          t.Commit();
                    }
                tg.RollBack();
            }
        }

        private IList<ElementId> GetUnssuportedVoids(Element elem)
        {
            var host = elem as HostObject;

            if (host is null)
            {
                return new List<ElementId>();
            }

            // The flags ask for rectangular openings, shadows and embedded walls, but not shared
            // embedded inserts. Removing the ids of cutting void instances leaves the inserts
            // treated as unsupported. For example, a wall with a window and an in-place void cut
            // yields only the window.
            var insertsIds = host.FindInserts(true, true, true, false);
            var inPlaceIds = InstanceVoidCutUtils.GetCuttingVoidInstances(elem);
            return insertsIds.Except(inPlaceIds).ToList();
        }
    }
