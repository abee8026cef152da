/*
 * Shows a Revit error dialog saying that creases will be deleted, and reports whether the user
 * accepted it. Init registers a failure definition with a DeleteElements resolution under a fixed
 * GUID, and that must happen before Post uses the same id. Post opens a transaction group. Inside
 * it, one transaction duplicates a wall type as a throwaway element, attaches it as the target of
 * the resolution, posts the failure and commits. The group is then rolled back, so only the
 * returned boolean remains.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;
using System.Collections.Generic;
using System;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CreasesWillBeDeletedMessageNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class CreasesWillBeDeletedMessage : ICreasesWillBeDeletedMessage
    {
        private Document _doc;
        /// <summary>
        /// Fixed id that links the definition registered in Init to every message posted in
        /// StartTransaction, so the two must stay equal.
        /// </summary>
        private Guid _guid = new Guid("f9c37adb-e299-491a-96ff-48d260f924c3");

        public void Init()
        {
            var manager = IoCContainer.ResolveMain<IMultiLangManager>();
            // Error severity means the transaction cannot commit with this failure unresolved,
            // which is what makes the commit status usable as the user's answer.
            FailureDefinition failureDefinition = FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(_guid), FailureSeverity.Error, manager.GetValue(MultiLangKey.CreasesMessage));
            failureDefinition.AddResolutionType(FailureResolutionType.DeleteElements, manager.GetValue(MultiLangKey.MessageCreeseBtn), typeof(DeleteElements));
        }

        public bool Post(Document doc, IList<ElementId> idsToShow)
        {
            Initialise(doc);

            // The group is always rolled back, so the duplicated wall type and anything the
            // resolution deleted leave no trace in the document.
            using (var tGr = new TransactionGroup(_doc))
            {
                tGr.Start(nameof(CreasesWillBeDeletedMessage));
                bool res = StartTransaction(idsToShow);

                tGr.RollBack();
                return res;
            }
        }

        private bool StartTransaction(IList<ElementId> idsToShow)
        {
            bool result;
            using (var t = new Transaction(_doc))
            {

                t.Start("nameof(CreasesWillBeDeletedMessage)");

                FailureMessage bugMessage = new FailureMessage(new FailureDefinitionId(_guid));

                // The DeleteElements resolution needs a real element id to delete, and a fresh
                // wall type copy is made to serve as that element.
                Element deletElem = CreateElemToDelete(_doc);

                bugMessage.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(_doc, deletElem.Id));

                // Failing elements are set only when ids were given, so an empty list shows the
                // message without highlighting anything.
                if (idsToShow.Any())
                {
                    bugMessage.SetFailingElements(idsToShow);
                }

                _doc.PostFailure(bugMessage);

                var resstatus = t.GetStatus();


                // The status returned by Commit reflects the choice made in the failure dialog that
                // runs during Commit; the result is true only if the transaction committed.
                resstatus = t.Commit();
                result = resstatus.Equals(TransactionStatus.Committed);
            }
            return result;
        }

        private Element CreateElemToDelete(Document doc)
        {
            IList<Element> types = new FilteredElementCollector(doc).OfClass(typeof(WallType)).ToElements();
            WallType wallType = (WallType)(types.FirstOrDefault());

            var currentNames = types.Select(s => s.Name).ToList();

            // Names are compared ignoring case under the current culture, matching how
            // CreateUniqueName checks them.
            string elemUniqueName = CreateUniqueName("11111111111111111", currentNames);

            Element deletElem = wallType.Duplicate(elemUniqueName);
            return deletElem;
        }

        private string CreateUniqueName(string baseName, List<string> currentNames)
        {
            if (!currentNames.Any(x => x.Equals(baseName, StringComparison.CurrentCultureIgnoreCase)))
            {
                return baseName;
            }
            // Tries baseName_1 up to baseName_100 in order, so if the base name and baseName_1 are
            // taken the result is baseName_2; if all 100 are taken the result is null.
            return Enumerable.Range(1, 100).Select(s => $"{baseName}_{s}").FirstOrDefault(x => currentNames.Any(y => y.Equals(x, StringComparison.CurrentCultureIgnoreCase)) == false);
        }


        /// <summary>
        /// Post calls this first so the transaction helpers work on the caller's document.
        /// </summary>
        private void Initialise(Document doc)
        {
            _doc = doc;
        }
    }
}
